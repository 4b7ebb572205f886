// Plain stand-in for the Silverlight runtime: dependency properties with a value store per object,
// defaults from PropertyMetadata and change callbacks. Only what the project calls.
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
        internal bool HasDefault = true;
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>What a framework property change asks of the layout pass.</summary>
    [Flags]
    internal enum LayoutEffect { None = 0, Measure = 1, Render = 2 }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        static readonly Dictionary<(Type, string), DependencyProperty> registry = new Dictionary<(Type, string), DependencyProperty>();

        DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata ?? new PropertyMetadata(null);
            IsAttached = attached;
            if (Metadata.DefaultValue == null && propertyType.IsValueType)
                Metadata.DefaultValue = Activator.CreateInstance(propertyType);
            lock (registry) registry[(ownerType, name)] = this;
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }
        internal bool IsAttached { get; private set; }
        internal LayoutEffect Effect { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal static DependencyProperty Framework(string name, Type propertyType, Type ownerType, object defaultValue,
            LayoutEffect effect = LayoutEffect.Measure, bool attached = false)
        {
            var p = new DependencyProperty(name, propertyType, ownerType, new PropertyMetadata(defaultValue), attached);
            p.Effect = effect;
            return p;
        }

        /// <summary>The property of this name that the type or one of its bases owns (the XAML reader's lookup).</summary>
        internal static DependencyProperty Find(Type ownerType, string name)
        {
            for (Type t = ownerType; t != null; t = t.BaseType)
            {
                // A base type's properties are registered by its own static constructor.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registry)
                {
                    if (registry.TryGetValue((t, name), out var p)) return p;
                }
            }
            return null;
        }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }

        public bool CheckAccess() { return Dispatcher.CheckAccess(); }

        /// <summary>
        /// Gives only the local value or the metadata default; styles, animations and values
        /// inherited from parent elements, which Silverlight also weighs, play no part here.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            if (values.TryGetValue(dp, out var v)) return v;
            return dp.Metadata.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out var v) ? v : DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// No thread check is made here, while Silverlight throws an UnauthorizedAccessException
        /// when this is called off the UI thread.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            value = Markup.XamlReader.Coerce(value, dp.PropertyType);
            object old = GetValue(dp);
            values[dp] = value;
            Changed(dp, old, value);
        }

        void Changed(DependencyProperty dp, object old, object value)
        {
            if (Equals(old, value)) return;
            OnValueChanged(dp, old, value);
            dp.Metadata.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }

        internal virtual void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp.Effect != LayoutEffect.None) LayoutManager.Invalidate();
        }
    }
}
