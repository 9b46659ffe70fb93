namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents the user's persisted settings, all kinds in one.
    /// </summary>
    public interface IUserSettingsRepository : ISendToSettingsRepository, IDrawingSettingsRepository, IAnnotationSettingsRepository, IQuickLoginSettingsRepository, ISubmissionSettingsRepository, IQuickSendbackSettingsRepository, ILanguageSettingsRepository, IImageRecorderSettingsRepository, ICameraServiceSettingsRepository
    {
    }
}
