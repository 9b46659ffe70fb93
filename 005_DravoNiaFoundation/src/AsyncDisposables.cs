/*
 * Collects async-disposable resources and releases them together. Add stores each handle and
 * returns it unchanged, so a resource can be created and registered in one expression.
 * DisposeAsync awaits each resource's disposal in reverse order of addition and then empties the
 * list. The non-generic subclass fixes the element type to IAsyncDisposable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// 非同期に解放するオブジェクトのコレクション
    /// </summary>
    /// <typeparam name="TDisposable"></typeparam>
    /// <example>
    /// <![CDATA[
    /// await using(var resources = new AsyncDisposables())
    /// {
    ///     var disposable = resources.Add(new DisposableResource());
    /// }
    /// ]]>
    /// </example>
    public class AsyncDisposables<TDisposable> : IAsyncDisposable, IEnumerable<TDisposable>
        where TDisposable : IAsyncDisposable
    {
        private readonly IList<TDisposable> _resources;

        public AsyncDisposables()
        {
            _resources = new List<TDisposable>();
        }

        public T Add<T>(T handle) where T : TDisposable
        {
            _resources.Add(handle);
            return handle;
        }

        public async Task DisposeAsync()
        {
            // Reverse makes the last-added resource go first, and each disposal is awaited before
            // the next one starts; if one throws, Clear is not reached.
            foreach (var resource in _resources.Reverse()) await resource.DisposeAsync();
            _resources.Clear();
        }

        public IEnumerator<TDisposable> GetEnumerator()
        {
            return _resources.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// コレクション静的クラスが存在するため、クラス名を変更している。
    /// </summary>
    public sealed class AsyncDisposables : AsyncDisposables<IAsyncDisposable>{
    
    }
}
