/*
 * Keeps two EditableInkObjectDataSet instances so ink edits can be gathered in one set while the
 * other is being read. Every edit and the Generation property act on the back set. Flip swaps the
 * sets, hands out the one that just took the edits, and recycles the new back set to that set's
 * size and generation.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using DravoNia.Foundation;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
  public sealed class DoubleBufferedInkObjectDataSet
  {
    readonly DoubleBuffer<EditableInkObjectDataSet> _dataSet;

    public DoubleBufferedInkObjectDataSet()
    {
      _dataSet = new DoubleBuffer<EditableInkObjectDataSet>()
      {
        Front = new EditableInkObjectDataSet(),
        Back = new EditableInkObjectDataSet(),
      };
    }

    /// <summary>
    /// Clears both sets, unlike the other edits, which touch only the back set.
    /// </summary>
    public void Clear()
    {
      _dataSet.Front.Clear();
      _dataSet.Back.Clear();
    }

    public void Recycle(Size size, long generation = -1)
    {
      _dataSet.Back.Recycle(size, generation);
    }

    public void Marge(IInkObjectDataSet dataSet)
    {
      _dataSet.Back.Marge(dataSet);
    }

    public bool TryMarge(IInkObjectDataSet dataSet, out long generation)
    {
      return _dataSet.Back.TryMarge(dataSet, out generation);
    }

    public void AddObject(IInkObject value)
    {
      _dataSet.Back.AddObject(value);
    }

    public void AddObjects(IEnumerable<IInkObject> values)
    {
      _dataSet.Back.AddObjects(values);
    }

    public void RemoveObject(Guid id)
    {
      _dataSet.Back.RemoveObject(id);
    }

    public void RemoveObjects(IEnumerable<Guid> ids)
    {
      _dataSet.Back.RemoveObjects(ids);
    }

    public void AttachBase(Size size, IEnumerable<IInkObject> objects)
    {
      _dataSet.Back.AttachBase(size, objects);
    }

    public void MakeIgnoreBase()
    {
      _dataSet.Back.MakeIgnoreBase();
    }

    /// <summary>
    /// Example: edits A and B go to back set X; Flip makes X the front and returns it, and the old
    /// front Y becomes the back, recycled with X's size and generation.
    /// </summary>
    public IInkObjectDataSet Flip()
    {
      _dataSet.Flip();

      var v = _dataSet.Front;
      _dataSet.Back.Recycle(v.Size, v.Generation);

      return v;
    }

    /// <summary>
    /// Reads the back set, so after Flip it equals the generation of the set just returned.
    /// </summary>
    public long Generation
    {
      get
      {
        return _dataSet.Back.Generation;
      }
    }
  }
}
