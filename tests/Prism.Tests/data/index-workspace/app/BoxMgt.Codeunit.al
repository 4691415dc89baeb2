codeunit 50103 "Box Mgt"
{
    procedure Ship(var Box: Record "Sales Box")
    var
        Posting: Codeunit "Box Posting";
    begin
        if Box.Kind = "Box Kind"::Large then
            Posting.Post(Box);
        Page.Run(Page::"Sales Box List", Box);
    end;

    [EventSubscriber(ObjectType::Table, Database::Customer, 'OnAfterValidateEvent', 'Name', false, false)]
    local procedure OnCustomerNameValidated(var Rec: Record Customer)
    begin
        Codeunit.Run(Codeunit::"Sales-Post");
    end;
}
