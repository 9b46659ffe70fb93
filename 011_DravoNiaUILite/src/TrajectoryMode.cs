// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 軌跡モードを表します。
    /// </summary>
    public enum TrajectoryMode
    {
		/// <summary>
		/// 不明。
		/// </summary>
        Unknown,

		/// <summary>
		/// レーザー ポインター。
		/// </summary>
		LaserPointer,
		/// <summary>
		/// 指向性照射。
		/// </summary>
		Spotlight,
		/// <summary>
		/// ストローク。
		/// </summary>
		Stroke,
    }
}
