using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using FSharp.Text.Lexing;
using FSharp.Text.Parsing;
namespace Vallavan.Syntax
{
  public static partial class Parser
  {
    internal sealed partial class bek : FSharpFunc<IParseState, Object>
    {
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_XMLPORT", parseState));
      }
      internal static readonly Parser.bek dzz = new Parser.bek();
    }
    [Serializable]
    internal sealed class bel : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bel()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_CODEUNIT", parseState));
      }
      internal static readonly Parser.bel eaa = new Parser.bel();
    }
    [Serializable]
    internal sealed class bem : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bem()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_MULTILANGUAGE", parseState));
      }
      internal static readonly Parser.bem eab = new Parser.bem();
    }
    [Serializable]
    internal sealed class ben : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ben()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SEPARATOR", parseState));
      }
      internal static readonly Parser.ben eac = new Parser.ben();
    }
    [Serializable]
    internal sealed class beo : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal beo()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_TABLEFILTER", parseState));
      }
      internal static readonly Parser.beo ead = new Parser.beo();
    }
    [Serializable]
    internal sealed class bep : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bep()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_VIEW", parseState));
      }
      internal static readonly Parser.bep eae = new Parser.bep();
    }
    [Serializable]
    internal sealed class beq : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal beq()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_COLUMN", parseState));
      }
      internal static readonly Parser.beq eaf = new Parser.beq();
    }
    [Serializable]
    internal sealed class ber : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal ber()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_FILTER", parseState));
      }
      internal static readonly Parser.ber eag = new Parser.ber();
    }
    [Serializable]
    internal sealed class bes : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bes()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDFIELDS", parseState));
      }
      internal static readonly Parser.bes eah = new Parser.bes();
    }
    [Serializable]
    internal sealed class bet : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bet()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ADDBEFORE", parseState));
      }
      internal static readonly Parser.bet eai = new Parser.bet();
    }
    [Serializable]
    internal sealed class beu : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal beu()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_MAX", parseState));
      }
      internal static readonly Parser.beu eaj = new Parser.beu();
    }
    [Serializable]
    internal sealed class bev : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bev()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PAGECUSTOMIZATION", parseState));
      }
      internal static readonly Parser.bev eak = new Parser.bev();
    }
    [Serializable]
    internal sealed class bew : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bew()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_UPPERLIMIT", parseState));
      }
      internal static readonly Parser.bew eal = new Parser.bew();
    }
    [Serializable]
    internal sealed class bex : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bex()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_PAGEFIELDREFERENCE", parseState));
      }
      internal static readonly Parser.bex eam = new Parser.bex();
    }
    [Serializable]
    internal sealed class bey : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bey()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_CUSTOMIZES", parseState));
      }
      internal static readonly Parser.bey ean = new Parser.bey();
    }
    [Serializable]
    internal sealed class bez : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bez()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_REPORT", parseState));
      }
      internal static readonly Parser.bez eao = new Parser.bez();
    }
    [Serializable]
    internal sealed class bfa : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfa()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ACTION", parseState));
      }
      internal static readonly Parser.bfa eap = new Parser.bfa();
    }
    [Serializable]
    internal sealed class bfb : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfb()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_RENDERING", parseState));
      }
      internal static readonly Parser.bfb eaq = new Parser.bfb();
    }
    [Serializable]
    internal sealed class bfc : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfc()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_OPTIONVALUES", parseState));
      }
      internal static readonly Parser.bfc ear = new Parser.bfc();
    }
    [Serializable]
    internal sealed class bfd : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfd()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS", parseState));
      }
      internal static readonly Parser.bfd eas = new Parser.bfd();
    }
    [Serializable]
    internal sealed class bfe : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfe()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LITERAL", parseState));
      }
      internal static readonly Parser.bfe eat = new Parser.bfe();
    }
    [Serializable]
    internal sealed class bff : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bff()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_GROUP", parseState));
      }
      internal static readonly Parser.bff eau = new Parser.bff();
    }
    [Serializable]
    internal sealed class bfg : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfg()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TYPE", parseState));
      }
      internal static readonly Parser.bfg eav = new Parser.bfg();
    }
    [Serializable]
    internal sealed class bfh : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfh()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_WHERE", parseState));
      }
      internal static readonly Parser.bfh eaw = new Parser.bfh();
    }
    [Serializable]
    internal sealed class bfi : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfi()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_TABLEVIEW", parseState));
      }
      internal static readonly Parser.bfi eax = new Parser.bfi();
    }
    [Serializable]
    internal sealed class bfj : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfj()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_REQUESTPAGE", parseState));
      }
      internal static readonly Parser.bfj eay = new Parser.bfj();
    }
    [Serializable]
    internal sealed class bfk : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfk()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ASSEMBLY", parseState));
      }
      internal static readonly Parser.bfk eaz = new Parser.bfk();
    }
    [Serializable]
    internal sealed class bfl : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfl()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_ARRAY", parseState));
      }
      internal static readonly Parser.bfl eba = new Parser.bfl();
    }
    [Serializable]
    internal sealed class bfm : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfm()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TABLE", parseState));
      }
      internal static readonly Parser.bfm ebb = new Parser.bfm();
    }
    [Serializable]
    internal sealed class bfn : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfn()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_MEMBERREFERENCE", parseState));
      }
      internal static readonly Parser.bfn ebc = new Parser.bfn();
    }
    [Serializable]
    internal sealed class bfo : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfo()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SYSTEM", parseState));
      }
      internal static readonly Parser.bfo ebd = new Parser.bfo();
    }
    [Serializable]
    internal sealed class bfp : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfp()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_LABELORENUMLITERAL", parseState));
      }
      internal static readonly Parser.bfp ebe = new Parser.bfp();
    }
    [Serializable]
    internal sealed class bfq : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfq()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_EVENT", parseState));
      }
      internal static readonly Parser.bfq ebf = new Parser.bfq();
    }
    [Serializable]
    internal sealed class bfr : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfr()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TEXTCONST", parseState));
      }
      internal static readonly Parser.bfr ebg = new Parser.bfr();
    }
    [Serializable]
    internal sealed class bfs : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfs()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_OBJECTREFERENCE", parseState));
      }
      internal static readonly Parser.bfs ebh = new Parser.bfs();
    }
    [Serializable]
    internal sealed class bft : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bft()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_DOTNET", parseState));
      }
      internal static readonly Parser.bft ebi = new Parser.bft();
    }
    [Serializable]
    internal sealed class bfu : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfu()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_MOVEBEFORE", parseState));
      }
      internal static readonly Parser.bfu ebj = new Parser.bfu();
    }
    [Serializable]
    internal sealed class bfv : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfv()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_FIELDS", parseState));
      }
      internal static readonly Parser.bfv ebk = new Parser.bfv();
    }
    [Serializable]
    internal sealed class bfw : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfw()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SUM", parseState));
      }
      internal static readonly Parser.bfw ebl = new Parser.bfw();
    }
    [Serializable]
    internal sealed class bfx : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfx()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TESTREQUESTPAGE", parseState));
      }
      internal static readonly Parser.bfx ebm = new Parser.bfx();
    }
    [Serializable]
    internal sealed class bfy : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfy()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_SYSTEMPART", parseState));
      }
      internal static readonly Parser.bfy ebn = new Parser.bfy();
    }
    [Serializable]
    internal sealed class bfz : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bfz()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PROPERTYTYPE_PERMISSION", parseState));
      }
      internal static readonly Parser.bfz ebo = new Parser.bfz();
    }
    [Serializable]
    internal sealed class bga : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bga()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_PERMISSIONSETEXTENSION", parseState));
      }
      internal static readonly Parser.bga ebp = new Parser.bga();
    }
    [Serializable]
    internal sealed class bgb : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bgb()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_CONST", parseState));
      }
      internal static readonly Parser.bgb ebq = new Parser.bgb();
    }
    [Serializable]
    internal sealed class bgc : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bgc()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_TEXTATTRIBUTE", parseState));
      }
      internal static readonly Parser.bgc ebr = new Parser.bgc();
    }
    [Serializable]
    internal sealed class bgd : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bgd()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_VIEWS", parseState));
      }
      internal static readonly Parser.bgd ebs = new Parser.bgd();
    }
    [Serializable]
    internal sealed partial class bge : FSharpFunc<IParseState, Object>
    {
      [DebuggerNonUserCode]
      internal bge()
      {
      }
      public override Object Invoke(IParseState parseState)
      {
        String _str = (String)((Object)parseState.GetInput(1));
        return (Object)new Identifier(_str.Trim('"'), ParserHelper.TokenPosition.Of(1, "T_MOVEFIRST", parseState));
      }
    }
  }
}
