namespace QuataTix.Events
{
    /// <summary>
    /// 実質的なペイロードを持たないイベントに対して利用されます
    /// </summary>
    public sealed class Payload
    {
        /// <summary>
        /// The private constructor keeps Empty as the only instance.
        /// </summary>
        private Payload()
        {
        }

        /// <summary>
        /// インスタンス
        /// </summary>
        public static readonly Payload Empty = new Payload();
    }
}
