// Plain stand-in for the maker's DirectX renderer DravoNiaDX, which is not served: ink objects, data sets and the
// ink layer. It draws nothing; ink objects are kept and handed back exactly as given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;

namespace DravoNiaDX
{
    public enum InkObjectType { ConstantWidthStrokeObject, VariableWidthStrokeObject }

    public enum ConstantWidthStrokeMode { Eraser, Pencil, Highlighter }

    public enum VariableWidthStrokeMode { Brush, Pen }

    public interface IInkObject
    {
        Guid Id { get; }
        InkObjectType ObjectType { get; }
    }

    /// <summary>A stroke keeps its point data as the bytes it was loaded with.</summary>
    public abstract class InkStroke : IInkObject
    {
        private byte[] _data = new byte[0];

        protected InkStroke(Guid id, Color color)
        {
            Id = id;
            Color = color;
        }

        public Guid Id { get; }
        public abstract InkObjectType ObjectType { get; }
        public Color Color { get; }
        public int ByteLength => _data.Length;

        public void Load(byte[] data) => _data = (byte[])data.Clone();

        public void Save(byte[] buffer) => Array.Copy(_data, buffer, _data.Length);
    }

    public sealed class ConstantWidthStroke : InkStroke
    {
        public ConstantWidthStroke(Guid id, ConstantWidthStrokeMode mode, Color color, float width) : base(id, color)
        {
            Mode = mode;
            Width = width;
        }

        public override InkObjectType ObjectType => InkObjectType.ConstantWidthStrokeObject;
        public ConstantWidthStrokeMode Mode { get; }
        public float Width { get; }
    }

    public sealed class VariableWidthStroke : InkStroke
    {
        public VariableWidthStroke(Guid id, VariableWidthStrokeMode mode, Color color) : base(id, color)
        {
            Mode = mode;
        }

        public override InkObjectType ObjectType => InkObjectType.VariableWidthStrokeObject;
        public VariableWidthStrokeMode Mode { get; }
    }

    /// <summary>Ink objects in the order added, one per id: appending an id again replaces the older object.</summary>
    public sealed class InkObjectMap : IEnumerable<IInkObject>
    {
        private readonly List<IInkObject> _items = new List<IInkObject>();

        public void Append(IInkObject value)
        {
            Remove(value.Id);
            _items.Add(value);
        }

        public void Remove(Guid id) => _items.RemoveAll(o => o.Id == id);

        public void Clear() => _items.Clear();

        public IEnumerator<IInkObject> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IInkObjectDataSet
    {
        long Generation { get; }
        long BaseGeneration { get; }
        Size Size { get; }
        IEnumerable<IInkObject> Contents { get; }
        IEnumerable<Guid> Garbage { get; }
        bool IgnoreBase { get; }
        IEnumerable<IInkObject> Base { get; }
        IEnumerable<IInkObject> TrimContents();
    }

    public class InkObjectDataSet : IInkObjectDataSet
    {
        public InkObjectDataSet(Size size, IEnumerable<IInkObject> contents, long generation)
            : this(size, contents, Enumerable.Empty<Guid>(), false, generation, -1)
        {
        }

        public InkObjectDataSet(Size size, IEnumerable<IInkObject> contents, IEnumerable<Guid> garbage, bool ignoreBase, long generation, long baseGeneration)
        {
            Size = size;
            Contents = contents.ToList();
            Garbage = garbage.ToList();
            IgnoreBase = ignoreBase;
            Generation = generation;
            BaseGeneration = baseGeneration;
        }

        public long Generation { get; }
        public long BaseGeneration { get; }
        public Size Size { get; }
        public IEnumerable<IInkObject> Contents { get; }
        public IEnumerable<Guid> Garbage { get; }
        public bool IgnoreBase { get; }
        public IEnumerable<IInkObject> Base => null;

        public IEnumerable<IInkObject> TrimContents() => Contents.Where(o => !Garbage.Contains(o.Id)).ToList();
    }

    /// <summary>
    /// A data set read from the layer JSON: generation, base generation, canvas, garbage and ignore_base are
    /// read; the ink objects in "contents" are not decoded here (the app decodes them with its own code).
    /// </summary>
    public sealed class JsonInkObjectDataSet : InkObjectDataSet
    {
        private JsonInkObjectDataSet(Size size, IEnumerable<Guid> garbage, bool ignoreBase, long generation, long baseGeneration)
            : base(size, Enumerable.Empty<IInkObject>(), garbage, ignoreBase, generation, baseGeneration)
        {
        }

        public static Task<IInkObjectDataSet> CreateFromJsonStringAsync(string json, CancellationToken cancellationToken)
        {
            return Task.Run<IInkObjectDataSet>(() =>
            {
                using (var document = JsonDocument.Parse(json))
                {
                    var root = document.RootElement;
                    long Int64(string name) => root.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : -1;
                    var size = new Size();
                    if (root.TryGetProperty("canvas", out var canvas) && canvas.ValueKind == JsonValueKind.Object &&
                        canvas.TryGetProperty("width", out var w) && canvas.TryGetProperty("height", out var h))
                    {
                        size = new Size(w.GetDouble(), h.GetDouble());
                    }
                    var garbage = new List<Guid>();
                    if (root.TryGetProperty("garbage", out var items) && items.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var item in items.EnumerateArray())
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            if (item.ValueKind == JsonValueKind.String && Guid.TryParse(item.GetString(), out var id))
                            {
                                garbage.Add(id);
                            }
                        }
                    }
                    var ignoreBase = root.TryGetProperty("ignore_base", out var ib) && ib.ValueKind == JsonValueKind.True;
                    return new JsonInkObjectDataSet(size, garbage, ignoreBase, Int64("generation"), Int64("base_generation"));
                }
            }, cancellationToken);
        }
    }

    /// <summary>What an ink layer is attached to: it takes the current data and hands back the strokes drawn on it.</summary>
    public interface IInkObjectDataProvider
    {
        bool AddObject(IInkObject value);
        void RemoveObject(Guid id);
        void RemoveObjects(IEnumerable<Guid> values, bool removeBase);
        IInkObjectDataSet PopData();
        event EventHandler<object> DataNotified;
    }

    public struct SimplePointerPoint
    {
        public Point Position { get; set; }
        public ulong Microseconds { get; set; }
    }

    /// <summary>
    /// An ink layer: it shows nothing, but keeps the ink of its provider and the strokes drawn on it (each
    /// point as X, Y and microseconds), with undo and redo.
    /// </summary>
    public sealed class DXInkLayer : DependencyObject, IDXLayer
    {
        public static readonly DependencyProperty IsDrawSuspendingProperty =
            DependencyProperty.Register("IsDrawSuspending", typeof(bool), typeof(DXInkLayer), new PropertyMetadata(false));

        private readonly InkObjectMap _objects = new InkObjectMap();
        private readonly Stack<IInkObject> _undone = new Stack<IInkObject>();
        private readonly Stack<IInkObject> _done = new Stack<IInkObject>();
        private IInkObjectDataProvider _provider;
        private Func<InkStroke> _stroke;
        private List<SimplePointerPoint> _points;

        public DXInkLayer(DXResourceTransit transit, DXPlayer backgroundLayer)
        {
        }

        public event EventHandler<object> StateChanged;

        public long Generation { get; private set; } = -1;
        public Size Size { get; private set; }
        public double Opacity => 1.0;
        public bool IsDrawSuspending => (bool)GetValue(IsDrawSuspendingProperty);
        public bool CanUndo => _done.Count > 0;
        public bool CanRedo => _undone.Count > 0;
        public bool CanErase => _objects.Any();

        public void Attach(IInkObjectDataProvider provider)
        {
            Detach();
            _provider = provider;
            _provider.DataNotified += Provider_DataNotified;
            Load();
        }

        public void Detach()
        {
            if (_provider == null) return;
            _provider.DataNotified -= Provider_DataNotified;
            _provider = null;
        }

        private void Provider_DataNotified(object sender, object args) => Load();

        private void Load()
        {
            var data = _provider.PopData();
            if (data == null) return;
            if (data.IgnoreBase) _objects.Clear();
            foreach (var o in data.Base ?? Enumerable.Empty<IInkObject>()) _objects.Append(o);
            foreach (var o in data.Contents) _objects.Append(o);
            foreach (var id in data.Garbage) _objects.Remove(id);
            Generation = data.Generation;
            Size = data.Size;
            StateChanged?.Invoke(this, null);
        }

        public IInkObjectDataSet Save() => new InkObjectDataSet(Size, _objects.ToList(), Generation);

        public void BeginEraserStroke(float width) => Begin(() => new ConstantWidthStroke(Guid.NewGuid(), ConstantWidthStrokeMode.Eraser, Colors.Transparent, width));
        public void BeginPencilStroke(Color color, float width) => Begin(() => new ConstantWidthStroke(Guid.NewGuid(), ConstantWidthStrokeMode.Pencil, color, width));
        public void BeginHighliterStroke(Color color, float width) => Begin(() => new ConstantWidthStroke(Guid.NewGuid(), ConstantWidthStrokeMode.Highlighter, color, width));
        public void BeginPenStroke(Color color, float width) => Begin(() => new VariableWidthStroke(Guid.NewGuid(), VariableWidthStrokeMode.Pen, color));
        public void BeginBrushStroke(Color color, float width) => Begin(() => new VariableWidthStroke(Guid.NewGuid(), VariableWidthStrokeMode.Brush, color));

        private void Begin(Func<InkStroke> stroke)
        {
            _stroke = stroke;
            _points = new List<SimplePointerPoint>();
        }

        /// <summary>Adds the points that lie at least thresholdPixels from the last one kept; returns how many were added.</summary>
        public uint AddStrokePoints(IEnumerable<SimplePointerPoint> points, float thresholdPixels)
        {
            if (_points == null) return 0u;
            uint added = 0u;
            foreach (var p in points)
            {
                if (_points.Count > 0)
                {
                    var last = _points[_points.Count - 1].Position;
                    var dx = p.Position.X - last.X;
                    var dy = p.Position.Y - last.Y;
                    if (dx * dx + dy * dy < thresholdPixels * thresholdPixels) continue;
                }
                _points.Add(p);
                added++;
            }
            return added;
        }

        public void EndStroke()
        {
            if (_points == null) return;
            if (_points.Count > 0)
            {
                var stroke = _stroke();
                var data = new byte[_points.Count * 24];
                for (var i = 0; i < _points.Count; ++i)
                {
                    BitConverter.TryWriteBytes(new Span<byte>(data, i * 24, 8), _points[i].Position.X);
                    BitConverter.TryWriteBytes(new Span<byte>(data, i * 24 + 8, 8), _points[i].Position.Y);
                    BitConverter.TryWriteBytes(new Span<byte>(data, i * 24 + 16, 8), _points[i].Microseconds);
                }
                stroke.Load(data);
                _undone.Clear();
                Add(stroke);
            }
            _stroke = null;
            _points = null;
        }

        private void Add(IInkObject value)
        {
            _objects.Append(value);
            _done.Push(value);
            _provider?.AddObject(value);
            StateChanged?.Invoke(this, null);
        }

        public void Undo()
        {
            if (!CanUndo) return;
            var value = _done.Pop();
            _objects.Remove(value.Id);
            _undone.Push(value);
            _provider?.RemoveObject(value.Id);
            StateChanged?.Invoke(this, null);
        }

        public void Redo()
        {
            if (!CanRedo) return;
            Add(_undone.Pop());
        }

        public void Erase()
        {
            var ids = _objects.Select(o => o.Id).ToList();
            _objects.Clear();
            _done.Clear();
            _undone.Clear();
            _provider?.RemoveObjects(ids, true);
            StateChanged?.Invoke(this, null);
        }
    }
}
