namespace DravoNia.UI
{
    /// <summary>
    /// Awaitable command whose can-execute follows a bound dependency property.
    /// </summary>
    public interface IDependencyAsyncCommand : IAsyncCommand, IDependencyPropertySubscribable
    {
    }

    /// <summary>
    /// Awaitable command with a typed parameter whose can-execute follows a bound dependency
    /// property.
    /// </summary>
    public interface IDependencyAsyncCommand<in TParameter> : IAsyncCommand<TParameter>, IDependencyPropertySubscribable
    {
    }
}
