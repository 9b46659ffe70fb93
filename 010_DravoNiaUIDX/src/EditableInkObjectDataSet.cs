/*
 * Collects ink objects for editing as current contents, a list of removed ids, an optional base
 * sequence and a flag to ignore that base, along with a generation number and a size. Add and
 * remove calls change contents and garbage directly and mark the set dirty. TryMarge folds another
 * set into this one after comparing generations, and TrimContents returns the contents minus every
 * removed id. Clear and Recycle reset every field while reusing the same map and list; they differ
 * only in the size and generation they leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Media = Windows.UI.Xaml.Media;
using Composition = Windows.UI.Composition;
using M = System.Runtime.InteropServices;
using D3D = Windows.Graphics.DirectX.Direct3D11;
using DravoNia.UI;
using DravoNia.Logging;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// InkObject目録のディクショナリ。UIの上で直接取り扱うための特別仕様。
    /// </summary>
    public sealed class EditableInkObjectDataSet : IInkObjectDataSet
    {
        bool _isDirty;
        /// <summary>
        /// -1 marks an unknown generation; TryMarge skips a generation check whenever either value
        /// it compares is 0 or less.
        /// </summary>
        long _generation;
        Size _size;
        readonly InkObjectMap _contents;
        readonly List<Guid> _garbage;

        bool _ignoreBase;
        IEnumerable<IInkObject> _base;

        /// <summary>
        /// 空のインスタンスを作る。
        /// </summary>
        public EditableInkObjectDataSet()
        {
            _isDirty = false;

            _generation = -1;
            _size = Size.Empty;
            _contents = new InkObjectMap();
            _garbage = new List<Guid>();

            _ignoreBase = false;
            _base = null;
        }

        /// <summary>
        /// 元データの残像効果をトリミングして、現状を完全に再現するシーケンスを返す。
        /// </summary>
        /// <remarks>この効果そのものは<see cref="InkObjectDataSetExtension.Simplify"/> メソッド拡張で得られる物と同じ。</remarks>
        public IEnumerable<IInkObject> TrimContents()
        {
            // Copies into a fresh map, so the result is not the live _contents, then removes every
            // id in _garbage. This matters when an id is removed and later added again:
            // RemoveObject leaves the id in _garbage, so the re-added object is still dropped
            // here. The base is not included.
            var trimmed = new InkObjectMap();
            foreach (var o in (IEnumerable<IInkObject>)_contents)
            {
                trimmed.Append(o);
            }
            foreach (var o in _garbage)
            {
                trimmed.Remove(o);
            }
            return trimmed;
        }

        /// <summary>
        /// 内容物が汚染された、とされているかどうか。
        /// </summary>
        public bool IsDirty { get { return _isDirty; } }

        /// <summary>
        /// リセットする。
        /// </summary>
        public void Clear()
        {
            _generation = -1;
            _size = Size.Empty;
            _contents.Clear();
            _garbage.Clear();

            _ignoreBase = false;
            _base = null;

            _isDirty = false;
        }

        /// <summary>
        /// リサイクルする。寿命への影響を抑えますが、世代は初期化されます。
        /// </summary>
        public void Recycle()
        {
            // Keeps the current size while setting the generation to -1; Clear sets the size to
            // Size.Empty instead.
            this.Recycle(_size, -1);
        }

        /// <summary>
        /// リサイクルする。寿命への影響を抑えますが、<paramref name="generation"/>で世代は初期化されます。
        /// </summary>
        public void Recycle(Size size, long generation = -1)
        {
            _generation = generation;
            _size = size;
            _contents.Clear();
            _garbage.Clear();

            _ignoreBase = false;
            _base = null;

            _isDirty = false;
        }

        /// <summary>
        /// 別のセットをマージする。
        /// </summary>
        public void Marge(IInkObjectDataSet dataSet)
        {
            long generation;
            if (!TryMarge(dataSet, out generation))
            {
                // Thrown only when TryMarge finds this set's generation older than the incoming
                // set's base generation.
                throw new Exception();
            }
        }

        /// <summary>
        /// 別のセットをマージしようと試みる。
        /// </summary>
        public bool TryMarge(IInkObjectDataSet dataSet, out long generation)
        {
            // Refuses a merge when this set is older than the state the incoming set was built on:
            // own generation 5 against base generation 7 returns false and changes nothing.
            if (_generation > 0 && dataSet.BaseGeneration > 0 && _generation < dataSet.BaseGeneration)
            {
                generation = _generation;
                return false;
            }

            // An incoming set that is no newer is treated as already applied: own 5 against
            // incoming 4 or 5 returns true without touching any field.
            if (_generation > 0 && dataSet.Generation > 0 && _generation >= dataSet.Generation)
            {
                generation = _generation;
                return true;
            }

            // Generation and size are taken from the incoming set, when it has them, before its
            // objects are added, then its removals are applied after the additions.
            if (dataSet.Generation > 0) { _generation = dataSet.Generation; }
            if (!dataSet.Size.IsEmpty) { _size = dataSet.Size; }
            AddObjects(dataSet.Contents);
            RemoveObjects(dataSet.Garbage);
            // An incoming ignore flag wins over any base. Otherwise the base is attached with
            // _size, already updated above, and AttachBase discards it if this set ignores its
            // base.
            if (dataSet.IgnoreBase)
            {
                this.MakeIgnoreBase();
            }
            else if (dataSet.Base != null)
            {
                this.AttachBase(_size, dataSet.Base);
            }

            generation = _generation;
            return true;
        }

        public void AddObject(IInkObject value)
        {
            _contents.Append(value);
            _isDirty = true;
        }

        /// <summary>
        /// Marks the set dirty only when the sequence yields at least one value; an empty sequence
        /// leaves IsDirty unchanged.
        /// </summary>
        public void AddObjects(IEnumerable<IInkObject> values)
        {
            foreach (var value in values)
            {
                _contents.Append(value);
                _isDirty = true;
            }
        }

        /// <summary>
        /// The id goes into _garbage even if it was not in _contents, so merging this set into
        /// another removes the object there too.
        /// </summary>
        public void RemoveObject(Guid id)
        {
            _contents.Remove(id);
            _garbage.Add(id);
            _isDirty = true;
        }

        public void RemoveObjects(IEnumerable<Guid> ids)
        {
            foreach (var id in ids)
            {
                _contents.Remove(id);
                _garbage.Add(id);
                _isDirty = true;
            }
        }

        public void AttachBase(Size size, IEnumerable<IInkObject> objects)
        {
            // After MakeIgnoreBase, every base is rejected and the size is left unchanged until
            // Clear or Recycle resets the flag.
            if (_ignoreBase) { return; }

            _size = size;
            _base = objects;
            _isDirty = true;
        }

        public void MakeIgnoreBase()
        {
            _ignoreBase = true;
            _base = null;
            _isDirty = true;
        }

        #region プロパティ

        public long Generation { get { return _generation; } }
        /// <summary>
        /// Always -1, so when this set is merged into another, TryMarge's base-generation check
        /// never refuses it.
        /// </summary>
        public long BaseGeneration { get { return -1; } }
        public Size Size { get { return _size; } }
        /// <summary>
        /// Contents and Garbage return the live collections, so callers see later edits.
        /// </summary>
        public IEnumerable<IInkObject> Contents { get { return _contents; } }
        public IEnumerable<Guid> Garbage { get { return _garbage; } }
        public bool IgnoreBase { get { return _ignoreBase; } }
        public IEnumerable<IInkObject> Base { get { return _base; } }
        #endregion
    }
}
