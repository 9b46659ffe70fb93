using Prism.Events;

namespace QuataTix.Events.Configurations
{
    /// <summary>
    /// 表示言語設定ダイアログよりユーザーが設定を変更した場合に発生するイベントです
    /// </summary>
    public sealed class LanguageSettingEvent : PubSubEvent<Payload>
    {
    }
}
