report 50200 "Box Labels"
{
    dataset
    {
        dataitem(Box; "Sales Box") { column(No; "No.") { } }
    }
}
