report 50123 "Contoso Customer Sales"
{
    DefaultRenderingLayout = Standard;

    dataset
    {
        dataitem(Customer; "Contoso Customer")
        {
            DataItemTableView = sorting("No.") where(Type = const(Company));
            RequestFilterFields = "No.", Name;
            column(No; "No.") { IncludeCaption = true; }
            column(Name; Name) { }
            dataitem(Entry; "Cust. Ledger Entry")
            {
                DataItemLink = "Customer No." = field("No.");
                column(Amount; Amount) { }
                column(Doubled; Amount * 2) { }
            }

            trigger OnAfterGetRecord()
            begin
                if Customer.Balance = 0 then
                    CurrReport.Skip();
            end;
        }
    }

    requestpage
    {
        SaveValues = true;
        layout
        {
            area(Content)
            {
                group(Options)
                {
                    field(ShowDetails; ShowDetails) { Caption = 'Show Details'; }
                }
            }
        }
        actions { }
        trigger OnOpenPage()
        begin
            ShowDetails := true;
        end;
    }

    labels
    {
        Title = 'Customer Sales', Comment = 'Report title';
        Total = 'Total', Locked = true;
    }

    rendering
    {
        layout(Standard)
        {
            Type = RDLC;
            LayoutFile = './CustomerSales.rdl';
        }
    }

    var
        ShowDetails: Boolean;
}

reportextension 50124 "Contoso Sales Ext" extends "Contoso Customer Sales"
{
    dataset
    {
        add(Customer)
        {
            column(Type; Type) { }
        }
        addlast(Customer)
        {
            dataitem(Extra; Integer) { }
        }
        modify(Entry)
        {
            RequestFilterFields = Amount;
        }
    }
}
