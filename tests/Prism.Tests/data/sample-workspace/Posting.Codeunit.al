codeunit 50120 "Contoso Posting"
{
    Permissions = tabledata "Contoso Customer" = rm, tabledata "Cust. Ledger Entry" = r;

    var
        Total: Decimal;

    procedure Post(var Customer: Record "Contoso Customer"; Lines: List of [Decimal]): Boolean
    var
        Line: Decimal;
        i: Integer;
        Kind: Option " ",Person,Company;
    begin
        if Customer."No." = '' then
            exit(false);
        Customer.TestField(Name);
        foreach Line in Lines do
            Total += Line;
        for i := 1 to Lines.Count() do begin
            if (Lines.Get(i) < 0) and not Customer.Blocked then
                Error('Line %1 is negative', i)
            else
                Total := Total - Lines.Get(i) * 2 div 1;
        end;
        for i := 10 downto 1 do
            Total -= 1;
        case Customer.Type of
            Customer.Type::Person:
                Kind := Kind::Person;
            Customer.Type::Company, Customer.Type::" ":
                begin
                    Kind := Kind::Company;
                    Total *= 2;
                end;
            else
                Kind := Kind::" ";
        end;
        Customer.SetRange("No.", '10000', '20000');
        if Customer.FindSet() then
            repeat
                Total := -Total + Customer.Balance;
            until Customer.Next() = 0;
        while Total > 100 do
            Total := Total / 2;
        with Customer do
            Modify(true);
        exit(Total in [1 .. 100]);
    end;

    [EventSubscriber(ObjectType::Table, Database::"Contoso Customer", 'OnAfterInsertEvent', '', false, false)]
    local procedure OnAfterInsertCustomer(var Rec: Record "Contoso Customer")
    begin
        if Rec.IsTemporary() then
            exit;
        Codeunit.Run(Codeunit::"Contoso Mgt.");
        Message('Inserted %1', Rec."No.");
    end;
}
