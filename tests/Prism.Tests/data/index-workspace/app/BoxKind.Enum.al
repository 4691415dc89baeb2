enum 50105 "Box Kind"
{
    value(0; Small) { }
    value(1; Large) { }
}
