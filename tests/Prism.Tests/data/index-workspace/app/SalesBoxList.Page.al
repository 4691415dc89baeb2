page 50101 "Sales Box List"
{
    PageType = List;
    SourceTable = "Sales Box";

    layout
    {
        area(Content)
        {
            repeater(Boxes) { field("No."; Rec."No.") { } }
        }
    }
}
