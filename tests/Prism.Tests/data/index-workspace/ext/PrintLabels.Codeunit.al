codeunit 50201 "Print Labels"
{
    trigger OnRun()
    begin
        Report.Run(Report::"Box Labels");
    end;
}
