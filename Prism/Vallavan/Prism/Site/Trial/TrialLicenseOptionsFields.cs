/*
 * Exposes the seven record properties under lower-case internal names, each a plain read-through
 * accessor.
 */
namespace Vallavan.Prism.Site.Trial;

public sealed partial record TrialLicenseOptions
{
	internal string name => Name;
	internal string email => Email;
	internal string company => Company;
	internal string phone => Phone;
	internal string howDidYouLearn => HowDidYouLearn;
	internal string version => Version;
	internal string machineCode => MachineCode;
}
