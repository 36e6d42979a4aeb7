/*
 * Chooses fields, methods and properties by exact type equality during reflection binding, and
 * builds type-signature nodes whose display names are composed from wrapped elements.
 * ArgumentTypeBinder can be given a required return type and generic arguments. SelectMethod
 * closes each matching generic definition with those arguments, then checks its return type and
 * parameter types. Wrapper nodes hold an element signature, append a suffix to its Name and pass
 * Scope through to that element, so nested wrappers share the innermost element's scope.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

// ReSharper disable InconsistentNaming
internal sealed class ArgumentTypeBinder : Binder
{
    private Type _type;
    private Type[] _genericArgs;
    /// <summary>
    /// True only when a non-empty generic argument array was given; candidates are then limited to
    /// generic method definitions, otherwise to non-generic methods.
    /// </summary>
    private bool isGenericMethod;

    public ArgumentTypeBinder()
    {
    }

    public ArgumentTypeBinder(Type type)
    {
        this._type = type;
    }

    public ArgumentTypeBinder(Type type, Type[] genericArgs)
    {
        this._type = type;
        this._genericArgs = genericArgs;
        this.isGenericMethod = genericArgs != null && genericArgs.Length != 0;
    }

    /// <summary>
    /// Picks the first field whose declared type equals the value's runtime type exactly, so a
    /// field typed object or an interface does not match a string value.
    /// </summary>
    public override FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture) =>
        match.FirstOrDefault(field => field.FieldType.Equals(value.GetType()));

    /// <summary>
    /// Compares parameters with the runtime types of the supplied arguments; unlike SelectMethod,
    /// generic definitions are not closed first, so their open parameter types are what get
    /// compared.
    /// </summary>
    public override MethodBase BindToMethod(BindingFlags bindingAttr, MethodBase[] match, ref object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] names, out object state)
    {
        state = null;
        for (var index = 0; index < match.Length; ++index)
        {
            var methodBase = match[index];
            if (this.isGenericMethod != methodBase.IsGenericMethodDefinition)
                continue;
            if (this.CheckParameter(methodBase.GetParameters(), args))
                return methodBase;
        }
        return null;
    }

    /// <summary>
    /// The culture argument is ignored. Only InvalidCastException becomes null; other conversion
    /// failures such as FormatException still propagate.
    /// </summary>
    public override object ChangeType(object value, Type type, CultureInfo culture)
    {
        try
        {
            return Convert.ChangeType(value, type);
        }
        catch (InvalidCastException)
        {
            return null;
        }
    }

    /// <summary>
    /// Nothing to reorder, since BindToMethod sets state to null and matches arguments strictly by
    /// position.
    /// </summary>
    public override void ReorderArgumentArray(ref object[] args, object state)
    {
    }

    public override MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, Type[] types, ParameterModifier[] modifiers)
    {
        for (var index = 0; index < match.Length; ++index)
        {
            var methodBase = match[index];
            if (this.isGenericMethod != methodBase.IsGenericMethodDefinition)
                continue;
            if (this.isGenericMethod)
            {
                var genericArguments = methodBase.GetGenericArguments();
                // Checking the arity first skips candidates that MakeGenericMethod would reject
                // for a wrong argument count.
                if (genericArguments.Length != this._genericArgs.Length)
                    continue;
            }
            if (methodBase is MethodInfo methodInfo)
            {
                if (this.isGenericMethod)
                {
                    // MakeGenericMethod throws when the arguments violate the definition's
                    // constraints; such candidates are skipped rather than failing the whole
                    // selection.
                    try
                    {
                        methodBase = methodInfo = methodInfo.MakeGenericMethod(this._genericArgs);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                // The check runs after closing, so a substituted return type is compared. For
                // example, T Get<T>() with generic arguments {int} and required type int closes to
                // int Get<int>() and passes.
                if (this._type != null && !methodInfo.ReturnType.Equals(this._type))
                    continue;
            }
            // Constructors are not MethodInfo, so for them only the parameter types are compared.
            var parameters = methodBase.GetParameters();
            if (CheckParameter(parameters, types))
                return methodBase;
        }
        return null;
    }

    public override PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, Type returnType, Type[] indexes, ParameterModifier[] modifiers)
    {
        for (var index = 0; index < match.Length; ++index)
        {
            var propertyInfo = match[index];
            // Both the property type and the index parameter types must match exactly; a
            // non-indexed property needs an empty indexes array.
            if (propertyInfo.PropertyType.Equals(returnType) && CheckParameter(propertyInfo.GetIndexParameters(), indexes))
                return propertyInfo;
        }
        return null;
    }

    /// <summary>
    /// Exact equality means a string argument does not match an object parameter. Both overloads
    /// reject a count mismatch before comparing any types.
    /// </summary>
    private bool CheckParameter(ParameterInfo[] parameterInfos, object[] objParameters)
    {
        if (parameterInfos.Length != objParameters.Length)
            return false;
        for (var index = 0; index < parameterInfos.Length; ++index)
        {
            if (!parameterInfos[index].ParameterType.Equals(objParameters[index].GetType()))
                return false;
        }
        return true;
    }

    private static bool CheckParameter(ParameterInfo[] parameterInfos, Type[] objParameters)
    {
        if (parameterInfos.Length != objParameters.Length)
            return false;
        for (var index = 0; index < parameterInfos.Length; ++index)
        {
            if (!parameterInfos[index].ParameterType.Equals(objParameters[index]))
                return false;
        }
        return true;
    }
}

internal sealed class ArrayType : TypeWrapper
{
    private int _rank;
    private string _backingName;

    public int Rank =>
        this._rank;

    public override int ArgumentCount =>
        4;

    public override bool IsArray =>
        true;

    public ArrayType(TypeSignature elementType, int rank) : base(elementType) =>
        this._rank = rank;

    public override string Name =>
        base.Name + this.getBraces();

    /// <summary>
    /// Computed once and cached. Rank 3 yields "[,,]" with rank minus one commas; both rank 1 and
    /// rank 0 yield "[]".
    /// </summary>
    private string getBraces()
    {
        if (this._backingName != null)
            return this._backingName;
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("[");
        for (var index = 0; index < this._rank; ++index)
        {
            if (index < this._rank - 1)
                stringBuilder.Append(",");
        }
        stringBuilder.Append("]");
        this._backingName = stringBuilder.ToString();
        return this._backingName;
    }
}

internal sealed class NamedType : TypeSignature
{
    public object Payload { get; set; }

    public int Ordinal { get; set; }

    public override int ArgumentCount =>
        1;

    public override bool IsGenericParameter =>
        true;

    public NamedType(string name) : base(name)
    {
    }
}

internal sealed class GenericInstanceType : TypeWrapper
{
    private string _backingName;
    public TypeSignature[] GenericArguments;

    public override int ArgumentCount =>
        2;

    public override bool IsGenericType =>
        true;

    public bool HasArguments2 =>
        this.GenericArguments != null && this.GenericArguments.Length != 0;

    public GenericInstanceType(TypeSignature elementType) : base(elementType)
    {
    }

    public override string Name =>
        base.Name + this.getArgumentList();

    /// <summary>
    /// The first call caches the list built by FormatArguments, or an empty string when there are
    /// no arguments, so later changes to GenericArguments do not change Name.
    /// </summary>
    private string getArgumentList()
    {
        if (this._backingName == null)
            this._backingName = this.HasArguments2 ? this.FormatArguments(this.GenericArguments) : "";
        return this._backingName;
    }
}

internal sealed class PointerType : TypeWrapper
{
    public override int ArgumentCount =>
        5;

    public override bool IsPointer =>
        true;

    public PointerType(TypeSignature type) : base(type)
    {
    }

    public override string Name =>
        base.Name + "*";
}

internal sealed class ByRefType : TypeWrapper
{
    public ByRefType(TypeSignature type) : base(type)
    {
    }

    public override int ArgumentCount =>
        3;

    public override bool IsByRef =>
        true;

    public override string Name =>
        base.Name + "&";
}

internal abstract class TypeWrapper : TypeSignature
{
    public TypeSignature Element { get; set; }

    /// <summary>
    /// Null when there is no element. Wrappers stack their suffixes, for example a pointer over a
    /// by-ref gives "X&amp;*".
    /// </summary>
    public override string Name =>
        this.Element?.Name;

    public override bool IsModule =>
        true;

    public override string DisplayName
    {
        get
        {
            if (this.Scope == null)
                return this.Name;
            // The scope's text is appended only to the display form, while Name stays bare.
            return this.Name + " as " + this.Scope.Text;
        }
    }

    public override Identifier Scope
    {
        // Reads are null-safe, but writes go straight to the element, so the scope is shared with
        // that element and any other wrapper of it.
        get => this.Element?.Scope;
        set => this.Element.Scope = value;
    }

    internal TypeWrapper(TypeSignature type)
    {
        this.Element = type;
    }
}

internal sealed class LinkedIndexType : TypeSignature
{
    public int LinkedIndex { get; set; }

    /// <summary>
    /// Carries only an index and no name; unlike the wrappers, it does not override Name.
    /// </summary>
    public LinkedIndexType(int linkedIndex)
    {
        this.LinkedIndex = linkedIndex;
    }

    public override bool IsFunctionPointer =>
        true;
}
// ReSharper restore InconsistentNaming
