/*
 * Reflection binder that picks fields, methods and properties by exact type equality, with no
 * conversion, widening or base-type matching. The constructors set an optional required return
 * type and optional generic arguments, and a non-empty argument list puts the binder in generic
 * mode. SelectMethod then keeps only generic definitions of the same arity, constructs them and
 * checks return and parameter types. BindToMethod compares parameters with the runtime types of
 * the values passed. Each lookup returns the first match in array order, or null.
 */
using System;
using System.Globalization;
using System.Reflection;

internal sealed class ReflectionBinder : Binder
{
	public ReflectionBinder()
	{
	}

	public ReflectionBinder(Type returnType)
	{
		this.returnType = returnType;
	}

	public ReflectionBinder(Type returnType, Type[] genericArguments)
	{
		this.returnType = returnType;
		this.genericArguments = genericArguments;
		// Null and empty arrays both leave the binder non-generic, so it then accepts only methods
		// that are not generic definitions.
		this.isGeneric = genericArguments != null && genericArguments.Length != 0;
	}

	public override FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture)
	{
		FieldInfo[] fields = match;
		for (int i = 0; i < fields.Length; i++)
		{
			FieldInfo field = fields[i];
			// The match is on the value's runtime type, so a field typed as a base class or
			// interface of the value is not chosen.
			if (field.FieldType.Equals(value.GetType()))
			{
				return field;
			}
		}
		return null;
	}

	public override MethodBase BindToMethod(BindingFlags bindingAttr, MethodBase[] match, ref object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] names, out object state)
	{
		state = null;
		MethodBase[] methods = match;
		for (int i = 0; i < methods.Length; i++)
		{
			MethodBase method = methods[i];
			if (this.isGeneric != method.IsGenericMethodDefinition)
			{
				continue;
			}
			ParameterInfo[] parameters = method.GetParameters();
			if (this.ParametersMatchArguments(parameters, args))
			{
				return method;
			}
		}
		return null;
	}

	public override object ChangeType(object value, Type type, CultureInfo culture)
	{
		try
		{
			// Only an InvalidCastException becomes a null result; any other exception from
			// Convert.ChangeType reaches the caller.
			object converted = Convert.ChangeType(value, type);
			return converted;
		}
		catch (InvalidCastException)
		{
			return null;
		}
	}

	public override void ReorderArgumentArray(ref object[] args, object state)
	{
	}

	public override MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, Type[] types, ParameterModifier[] modifiers)
	{
		for (int i = 0; i < match.Length; i++)
		{
			MethodBase method = match[i];
			if (this.isGeneric != method.IsGenericMethodDefinition)
			{
				continue;
			}
			if (this.isGeneric)
			{
				Type[] arguments = method.GetGenericArguments();
				if (arguments.Length != this.genericArguments.Length)
				{
					continue;
				}
			}
			MethodInfo methodInfo = method as MethodInfo;
			if (methodInfo != null)
			{
				if (this.isGeneric)
				{
					try
					{
						// If construction throws, for example on a constraint violation, only this
						// candidate is skipped. The constructed method then replaces the
						// definition for the return and parameter checks.
						method = methodInfo = methodInfo.MakeGenericMethod(this.genericArguments);
					}
					catch (Exception)
					{
						continue;
					}
				}
				// The return type is checked only for MethodInfo candidates, so constructors go
				// straight to the parameter check.
				if (this.returnType != null && !methodInfo.ReturnType.Equals(this.returnType))
				{
					continue;
				}
			}
			ParameterInfo[] parameters = method.GetParameters();
			if (ReflectionBinder.ParametersMatchTypes(parameters, types))
			{
				return method;
			}
		}
		return null;
	}

	public override PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, Type returnType, Type[] indexes, ParameterModifier[] modifiers)
	{
		PropertyInfo[] properties = match;
		for (int i = 0; i < properties.Length; i++)
		{
			PropertyInfo property = properties[i];
			// The property type and every index parameter type must equal the requested types
			// exactly and in order.
			if (property.PropertyType.Equals(returnType) && ReflectionBinder.ParametersMatchTypes(property.GetIndexParameters(), indexes))
			{
				return property;
			}
		}
		return null;
	}

	private bool ParametersMatchArguments(ParameterInfo[] parameters, object[] args)
	{
		if (parameters.Length != args.Length)
		{
			return false;
		}
		for (int i = 0; i < parameters.Length; i++)
		{
			if (!parameters[i].ParameterType.Equals(args[i].GetType()))
			{
				return false;
			}
		}
		return true;
	}

	private static bool ParametersMatchTypes(ParameterInfo[] parameters, Type[] types)
	{
		if (parameters.Length != types.Length)
		{
			return false;
		}
		for (int i = 0; i < parameters.Length; i++)
		{
			if (!parameters[i].ParameterType.Equals(types[i]))
			{
				return false;
			}
		}
		return true;
	}

	private Type returnType;

	private Type[] genericArguments;

	private bool isGeneric;
}
