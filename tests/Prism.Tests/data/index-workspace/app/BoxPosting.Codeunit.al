codeunit 50104 "Box Posting"
{
    procedure Post(var Box: Record "Sales Box")
    var
        Mgt: Codeunit "Box Mgt";
        Missing: Codeunit "No Such Codeunit";
    begin
        Page.RunModal(0, Box);
    end;
}
