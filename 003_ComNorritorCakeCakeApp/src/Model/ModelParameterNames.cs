namespace Com.Norritor.Cake.CakeApp.Model;

/// <summary>
/// Keys of CompModel.Parameters. Fit results name them "{key}_{compartment}", for example
/// "k1_Parent", so the values are the names R uses.
/// </summary>
public static class ModelParameterNames
{
	public const string M0 = "M0";
	public const string M0sed = "M0sed";
	public const string N = "N";
	public const string alpha = "alpha";
	public const string alphas = "alphas";
	public const string alphaw = "alphaw";
	public const string beta = "beta";
	public const string g = "g";
	public const string k = "k";
	public const string k1 = "k1";
	public const string k2 = "k2";
	public const string ks = "ks";
	public const string kw = "kw";
	public const string tb = "tb";
}
