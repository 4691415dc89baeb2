codeunit 50201 "Print Labels Again"
{
}
