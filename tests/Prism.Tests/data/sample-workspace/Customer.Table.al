namespace Contoso.Sales;

using Microsoft.Sales.Customer;

table 50100 "Contoso Customer"
{
    Caption = 'Contoso Customer', Comment = 'A customer';
    DataClassification = CustomerContent;
    LookupPageId = "Contoso Customer List";

    fields
    {
        field(1; "No."; Code[20])
        {
            Caption = 'No.';
            NotBlank = true;
        }
        field(2; Name; Text[100]) { }
        field(3; Type; Option)
        {
            OptionMembers = ,Person,Company;
        }
        field(4; "Customer No."; Code[20])
        {
            TableRelation = if (Type = const(Company)) Customer."No." where(Blocked = const(" ")) else Vendor;
        }
        field(5; Balance; Decimal)
        {
            FieldClass = FlowField;
            CalcFormula = sum("Cust. Ledger Entry".Amount where("Customer No." = field("No."), "Posting Date" = filter(<= 20240101D | 0D..20241231D)));
            DecimalPlaces = 2 : 5;
            trigger OnValidate()
            begin
                if Balance < 0 then begin
                    Error('Negative');
                end;
            end;
        }
    }

    keys
    {
        key(PK; "No.") { Clustered = true; }
        key(Name; Name, Type) { Enabled = false; }
    }

    fieldgroups
    {
        fieldgroup(DropDown; "No.", Name) { }
    }

    var
        Setup: Record "Sales & Receivables Setup" temporary;
        Counter, Total : Integer;
        Greeting: Label 'Hello %1', Comment = '%1 = name', Locked = true;

    trigger OnInsert()
    begin
        Counter += 1;
    end;

    [EventSubscriber(ObjectType::Codeunit, Codeunit::"Sales-Post", 'OnAfterPostSalesDoc', '', false, false)]
    local procedure HandlePost(var SalesHeader: Record "Sales Header"; Amount: Decimal) Result: Boolean
    var
        Items: List of [Text];
    begin
        case Amount of
            0: exit(false);
        end;
        exit(true);
    end;
}
