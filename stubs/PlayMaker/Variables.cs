// Stand-in for PlayMaker's variable types: a named or constant value that actions read and write; a named one is shared with its FSM.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        private string name = "";

        protected NamedVariable() { }
        protected NamedVariable(string name) { Name = name; UseVariable = !string.IsNullOrEmpty(name); }

        public string Name { get { return name; } set { name = value ?? ""; } }
        public bool UseVariable { get; set; }
        public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(name); } }

        internal abstract object RawValue { get; set; }

        internal virtual NamedVariable Copy(Func<Object, Object> map)
        {
            var copy = (NamedVariable)MemberwiseClone();
            if (RawValue is Object o) copy.RawValue = map(o);
            return copy;
        }

        public override string ToString() { return RawValue == null ? "None" : RawValue.ToString(); }
    }

    public class FsmFloat : NamedVariable
    {
        public FsmFloat() { }
        public FsmFloat(string name) : base(name) { }
        public float Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (float)value; } }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    public class FsmInt : NamedVariable
    {
        public FsmInt() { }
        public FsmInt(string name) : base(name) { }
        public FsmInt(FsmInt source) : base(source.Name) { UseVariable = source.UseVariable; Value = source.Value; }
        public int Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (int)value; } }
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    public class FsmBool : NamedVariable
    {
        public FsmBool() { }
        public FsmBool(string name) : base(name) { }
        public bool Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (bool)value; } }
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    public class FsmString : NamedVariable
    {
        private string value = "";

        public FsmString() { }
        public FsmString(string name) : base(name) { }
        public string Value { get { return value; } set { this.value = value ?? ""; } }
        internal override object RawValue { get { return Value; } set { Value = (string)value; } }
        public override string ToString() { return value; }
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
    }

    public class FsmVector2 : NamedVariable
    {
        /// <summary>
        /// Here FsmVector2, FsmVector3, FsmMaterial and FsmTexture have only a parameterless
        /// constructor, while PlayMaker's classes also have one that takes a name and sets
        /// UseVariable.
        /// </summary>
        public FsmVector2() { }
        public Vector2 Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (Vector2)value; } }
        public static implicit operator FsmVector2(Vector2 value) { return new FsmVector2 { Value = value }; }
    }

    public class FsmVector3 : NamedVariable
    {
        public FsmVector3() { }
        public Vector3 Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (Vector3)value; } }
        public static implicit operator FsmVector3(Vector3 value) { return new FsmVector3 { Value = value }; }
    }

    public class FsmColor : NamedVariable
    {
        public FsmColor() { }
        public FsmColor(string name) : base(name) { }
        public Color Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (Color)value; } }
        public static implicit operator FsmColor(Color value) { return new FsmColor { Value = value }; }
    }

    public class FsmGameObject : NamedVariable
    {
        public FsmGameObject() { }
        public FsmGameObject(string name) : base(name) { }
        public GameObject Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (GameObject)value; } }
        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
    }

    public class FsmObject : NamedVariable
    {
        public FsmObject() { }
        public FsmObject(string name) : base(name) { }
        public Object Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (Object)value; } }
    }

    public class FsmMaterial : NamedVariable
    {
        public FsmMaterial() { }
        public Material Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (Material)value; } }
        public static implicit operator FsmMaterial(Material value) { return new FsmMaterial { Value = value }; }
    }

    public class FsmTexture : NamedVariable
    {
        public FsmTexture() { }
        public Texture Value { get; set; }
        internal override object RawValue { get { return Value; } set { Value = (Texture)value; } }
    }

    /// <summary>
    /// Values here are untyped objects, whereas PlayMaker's FsmArray also carries an element type
    /// for its values.
    /// </summary>
    public class FsmArray : NamedVariable
    {
        private object[] values = new object[0];

        public FsmArray() { }
        public FsmArray(string name) : base(name) { }
        public object[] Values { get { return values; } set { values = value ?? new object[0]; } }
        public int Length { get { return values.Length; } }
        public object Get(int index) { return values[index]; }
        public void Resize(int newLength) { Array.Resize(ref values, newLength); }
        internal override object RawValue { get { return Values; } set { Values = (object[])value; } }

        internal override NamedVariable Copy(Func<Object, Object> map)
        {
            var copy = (FsmArray)MemberwiseClone();
            copy.values = Array.ConvertAll(values, v => v is Object o ? map(o) : v);
            return copy;
        }
    }
}
