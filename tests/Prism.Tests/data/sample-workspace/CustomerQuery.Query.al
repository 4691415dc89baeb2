query 50125 "Contoso Customer Amounts"
{
    QueryType = Normal;

    elements
    {
        dataitem(Customer; "Contoso Customer")
        {
            DataItemTableFilter = Type = const(Company);
            column(No; "No.") { }
            filter(NameFilter; Name) { }
            dataitem(Entry; "Cust. Ledger Entry")
            {
                DataItemLink = "Customer No." = Customer."No.";
                SqlJoinType = InnerJoin;
                column(Amount; Amount) { Method = Sum; }
            }
        }
    }
}
