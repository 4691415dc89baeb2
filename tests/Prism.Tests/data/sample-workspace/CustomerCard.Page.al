page 50121 "Contoso Customer Card"
{
    PageType = Card;
    SourceTable = "Contoso Customer";
    SourceTableView = sorting("No.") order(ascending) where(Type = filter(Person | Company));
    ApplicationArea = All;
    UsageCategory = Documents;

    layout
    {
        area(Content)
        {
            group(General)
            {
                Caption = 'General';
                field("No."; Rec."No.")
                {
                    ToolTip = 'Specifies the number.';
                    trigger OnAssistEdit()
                    begin
                        CurrPage.Update();
                    end;
                }
                field(Name; Rec.Name) { ShowMandatory = true; }
                field(BalanceText; Format(Rec.Balance)) { Editable = false; }
            }
            part(Lines; "Contoso Customer Lines")
            {
                SubPageLink = "Customer No." = field("No."), Type = const(Company);
            }
        }
        area(FactBoxes)
        {
            systempart(Links; Links) { }
            systempart(Notes; Notes) { Visible = false; }
        }
    }

    actions
    {
        area(Processing)
        {
            group(Posting)
            {
                Caption = 'Posting';
                action(Post)
                {
                    Caption = 'Post';
                    Image = Post;
                    trigger OnAction()
                    var
                        Posting: Codeunit "Contoso Posting";
                    begin
                        Posting.Post(Rec, Lines);
                    end;
                }
                separator(Sep) { }
                action(Ledger)
                {
                    RunObject = page "Customer Ledger Entries";
                    RunPageLink = "Customer No." = field("No.");
                }
            }
        }
        area(Promoted)
        {
            actionref(Post_Promoted; Post) { }
        }
    }

    views
    {
        view(Companies)
        {
            Caption = 'Companies';
            Filters = where(Type = const(Company));
        }
    }

    var
        Lines: List of [Decimal];
}
