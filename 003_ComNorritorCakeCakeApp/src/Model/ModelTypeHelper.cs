namespace Com.Norritor.Cake.CakeApp.Model;

/// <summary>
/// Groups the model types by the study mode and the kinetics guidelines they belong to.
/// </summary>
public static class ModelTypeHelper
{
	public static bool IsWaterSedimentStudyModel(this ModelType t) => t is ModelType.WS_SFO_Reg or ModelType.WS_SFO_Mod;

	public static bool IsDefaultStudyModel(this ModelType t) => t is ModelType.SFO or ModelType.FOMC or ModelType.HS or ModelType.DFOP or ModelType.IORE;

	public static bool IsModifiedWaterSedimentModel(this ModelType t) => t == ModelType.WS_SFO_Mod;

	/// <summary>
	/// FOCUS kinetics: SFO, FOMC, HS and DFOP, and both water-sediment models.
	/// </summary>
	public static bool IsFocusModel(this ModelType t) => t is ModelType.SFO or ModelType.FOMC or ModelType.HS or ModelType.DFOP || t.IsWaterSedimentStudyModel();

	/// <summary>
	/// EPA kinetics: SFO, IORE and DFOP, and both water-sediment models.
	/// </summary>
	public static bool IsEpaModel(this ModelType t) => t is ModelType.SFO or ModelType.IORE or ModelType.DFOP || t.IsWaterSedimentStudyModel();
}
