using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// ファクトリ
    /// </summary>
    public static class AsyncDetachable
    {
        /// <summary>
        /// 指定された値を取り付けて可能かの状態を保持する<see cref="IAsyncDetachable{TRef}"/>を作成します。
        /// </summary>
        /// <typeparam name="TRef"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IAsyncDetachable<TRef> Attach<TRef>(TRef obj) where TRef : class, IAsyncDisposable
        {
            return new AsyncDetachable<TRef>(obj);
        }
    }

    /// <summary>
    /// 取り付け可能かの状態を保持するユーティリティクラス
    /// </summary>
    /// <typeparam name="TRef"></typeparam>
    /// <example>
    /// <![CDATA[
    /// var attachable = new AsyncDetachable<T>()
    /// 
    /// attachable.IsAttached // false
    /// attachable.Attach(obj);
    /// attachable.IsAttached => true
    /// attachable.DisposeAsync();
    /// attachable.IsAttached => false
    /// 
    /// var attachable2 = new AsyncDetachable<T>(obj);
    /// attachable2.IsAttached // true
    /// ]]>
    /// </example>
    public sealed class AsyncDetachable<TRef> : IAsyncDetachable<TRef> where TRef : class, IAsyncDisposable
    {
        public AsyncDetachable() { }

        /// <summary>
        /// A null argument yields an unattached holder, same as the parameterless constructor.
        /// </summary>
        public AsyncDetachable(TRef obj)
        {
            this.Ref = obj;
        }

        /// <summary>
        /// 取り付けられているリソースを削除するのに使用できるオブジェクトを返す。<br/>
        /// 呼出し後のIsAttachedはfalse
        /// </summary>
        /// <returns></returns>
        public async Task DisposeAsync()
        {
            await ReleaseAsync();
        }

        private async Task ReleaseAsync()
        {
            // The reference is cleared before awaiting disposal, so IsAttached is already false
            // while DisposeAsync runs and a second call finds null and does nothing.
            var value = Ref;
            Ref = null;
            if (value != null) await value.DisposeAsync();
        }

        public TRef Ref { get; private set; }

        /// <summary>
        /// 取り付けられているリソースを取り出します。<see cref="Attach(TRef)"/>で設定可能。
        /// </summary>
        /// <returns></returns>
        public TRef Detach()
        {
            // Hands ownership back to the caller without disposing; afterwards IsAttached is false
            // and Attach may be called again.
            var value = Ref;
            Ref = null;
            return value;
        }

        /// <summary>
        /// 取り付けるリソースを設定します。
        /// </summary>
        /// <param name="obj"></param>
        public void Attach(TRef obj)
        {
            // Attaching over a live reference would orphan it without disposal, so it throws
            // instead. Attaching null is allowed and leaves IsAttached false.
            if (this.IsAttached) throw new InvalidOperationException();
            Ref = obj;
        }

        /// <summary>
        /// <see cref="Ref"/>に取り付けられているかを取得します。
        /// </summary>
        public bool IsAttached
        {
            // Attachment is defined purely by a non-null Ref; there is no separate flag.
            get { return Ref != null; }
        }
    }
}
