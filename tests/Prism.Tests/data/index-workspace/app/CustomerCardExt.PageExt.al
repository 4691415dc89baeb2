pageextension 50102 "Customer Card Boxes" extends "Customer Card"
{
    actions
    {
        addlast(Processing)
        {
            action(Boxes) { RunObject = page "Sales Box List"; }
        }
    }
}
