namespace DravoNia.UI
{
    /// <summary>
    /// Command whose can-execute follows a bound dependency property.
    /// </summary>
    public interface IDependencySyncCommand : ISyncCommand, IDependencyPropertySubscribable
    {
    }

    /// <summary>
    /// Command with a typed parameter whose can-execute follows a bound dependency property.
    /// </summary>
    public interface IDependencySyncCommand<in TParameter> : ISyncCommand<TParameter>, IDependencyPropertySubscribable
    {
    }
}
