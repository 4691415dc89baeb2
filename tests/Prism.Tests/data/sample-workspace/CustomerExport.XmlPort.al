xmlport 50126 "Contoso Customer Export"
{
    Direction = Export;
    Format = Xml;

    schema
    {
        textelement(Customers)
        {
            tableelement(Customer; "Contoso Customer")
            {
                SourceTableView = where(Type = const(Company));
                fieldattribute(No; Customer."No.") { }
                fieldelement(Name; Customer.Name) { }
                textelement(Note)
                {
                    trigger OnBeforePassVariable()
                    begin
                        Note := 'Exported';
                    end;
                }
                textattribute(Kind) { }
            }
        }
    }

    requestpage
    {
        layout
        {
            area(Content)
            {
                field(Verbose; Verbose) { }
            }
        }
    }

    var
        Verbose: Boolean;
}
