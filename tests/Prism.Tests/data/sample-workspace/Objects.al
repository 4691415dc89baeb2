codeunit 50101 "Contoso Mgt." implements "IContoso", IOther
{
    Access = Internal;
    Permissions = tabledata "Contoso Customer" = RIMD;

    procedure Run(Value: Integer): Text
    begin
        exit(Format(Value));
    end;
}

interface "IContoso"
{
    procedure Run(Value: Integer): Text;
    procedure Stop();
}

enum 50102 "Contoso Kind" implements IContoso
{
    Extensible = true;

    value(0; None) { Caption = 'None'; }
    value(1; Special) { Caption = 'Special'; Implementation = IContoso = "Contoso Mgt."; }
}

page 50103 "Contoso Customer Card"
{
    PageType = Card;
    SourceTable = "Contoso Customer";
    ApplicationArea = All;

    layout
    {
        area(Content)
        {
            field("No."; Rec."No.") { }
        }
    }
    actions { }
}

tableextension 50104 "Customer Ext" extends Customer
{
    fields
    {
        field(50100; "Contoso Code"; Code[10]) { }
        modify(Name) { Caption = 'Full Name'; }
    }
}

pageextension 50105 "Customer Card Ext" extends "Customer Card"
{
    layout { addlast(General) { field("Contoso Code"; Rec."Contoso Code") { } } }
}

report 50106 "Contoso Report"
{
    dataset { dataitem(Customer; Customer) { column(No; "No.") { } } }
    requestpage { layout { } }
}

reportextension 50107 "Contoso Report Ext" extends "Customer - List" { }
xmlport 50108 "Contoso Export" { schema { } }
query 50109 "Contoso Query" { elements { } }
enumextension 50110 "Kind Ext" extends "Contoso Kind" { value(50100; Extra) { } }
permissionset 50111 "Contoso Perms" { Assignable = true; Permissions = tabledata "Contoso Customer" = RIMD, codeunit "Contoso Mgt." = X; }
permissionsetextension 50112 "Perms Ext" extends "D365 BASIC" { IncludedPermissionSets = "Contoso Perms"; }
controladdin "Contoso Chart"
{
    Scripts = 'chart.js', 'main.js';
    RequestedHeight = 300;
    event Ready();
    procedure Render(Data: JsonObject);
}
profile "Contoso Manager" { RoleCenter = "Business Manager Role Center"; }
profileextension "Manager Ext" extends "Contoso Manager" { Caption = 'Manager'; }
pagecustomization "Card Custom" customizes "Customer Card" { }
entitlement "Contoso Entitlement" { Type = PerUserServicePlan; }
dotnet
{
    assembly("mscorlib")
    {
        type("System.Text.StringBuilder"; StringBuilder) { }
    }
}
