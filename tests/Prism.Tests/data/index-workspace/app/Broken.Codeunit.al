enum 50107 "Box Size"
{
    value(0; Small) { }
}

codeunit 50106 "Broken Box"
{
    trigger OnRun()
    begin
        Box := ;
    end;
}
