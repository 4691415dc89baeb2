pageextension 50122 "Contoso Card Ext" extends "Contoso Customer Card"
{
    layout
    {
        addafter(Name)
        {
            field(Extra; Rec."Customer No.") { }
        }
        addlast(Content)
        {
            group(Details) { }
        }
        movefirst(General; Name, "No.")
        modify(BalanceText)
        {
            Visible = false;
        }
    }

    actions
    {
        addlast(Processing)
        {
            action(Recalculate) { }
        }
        moveafter(Post; Ledger)
        modify(Post) { Enabled = false; }
    }

    views
    {
        addfirst
        {
            view(Persons) { Filters = where(Type = const(Person)); }
        }
    }
}
