table 50100 "Sales Box"
{
    LookupPageId = "Sales Box List";

    fields
    {
        field(1; "No."; Code[20]) { }
        field(2; "Customer No."; Code[20]) { TableRelation = Customer."No."; }
        field(3; Kind; Enum "Box Kind") { }
    }
}
