/*
 * Registers one field of a type or object so its current value can be polled later. Init finds the
 * field by reflection, accepts only a few value types and records where to read it from. GetValue
 * then reads it, splitting a Vector3 into three numbers. Instance targets are held weakly, so
 * registering an object does not keep it alive.
 */
using System;
using System.Reflection;
using UnityEngine;

public class RegisterValue
{
	public string typeName;

	public string fieldName;

	public string instanceName;

	public WeakReference instance;

	public bool isMono;

	public FieldInfo fieldInfo;

	public float updateInterval;

	public float updateCurrent;

    /// <summary>
    /// One GetField call with these flags matches static or instance fields, public or private.
    /// </summary>
    private static readonly BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

    /// <summary>
    /// Matching is by exact type, so a double, long or Vector2 field is rejected.
    /// </summary>
    public static Type[] SupportedTypes = new Type[] {
		typeof(int),
		typeof(Vector3),
		typeof(bool),
		typeof(float)
	};

	public bool Init(object classObj, Type classType, string fieldName, string instanceName, float updateInterval)
	{
		if (classType == null && classObj == null)
		{
			Debug.LogError("WELVANOEngine: Register with a null class type and a null class instance.");
			return false;
		}
		// The instance's runtime type wins over classType when both are given.
		Type type = ((classObj == null) ? classType : classObj.GetType());
		fieldInfo = type.GetField(fieldName, Flags);
		// A static field may be registered with no object, but an instance field needs one.
		if (fieldInfo == null || (!fieldInfo.IsStatic && classObj == null))
		{
            Debug.LogError("WELVANOEngine: Field not found, or you are trying to register an instance field <" + fieldName + "> with a null target for Type <" + classType + ">.");
			fieldInfo = null;
			return false;
		}
		bool supported = false;
		foreach(var supportType in SupportedTypes)
		{
			if (supportType.Equals(fieldInfo.FieldType))
			{
				supported = true;
			}
		}
		if (!supported)
		{
			Debug.LogError("WELVANOEngine: Register an unsupported FieldType <" + fieldInfo.FieldType + ">.");
			return false;
		}
		typeName = type.FullName;
		this.fieldName = fieldName;
		this.instanceName = (fieldInfo.IsStatic ? null : instanceName);
		// Stays null for static fields.
		instance = (fieldInfo.IsStatic ? null : new WeakReference(classObj));
		// True only for instance fields on a MonoBehaviour target.
		isMono = !fieldInfo.IsStatic && classObj is MonoBehaviour;
		this.updateInterval = updateInterval;
		// The timer starts at zero on every successful Init.
		updateCurrent = 0f;
		return true;
	}

	/// <summary>
	/// Needs a successful Init first, since fieldInfo is used unchecked; an int field gives one
	/// element, a Vector3 (1,2,3) gives [1,2,3].
	/// </summary>
	public object[] GetValue()
	{
		// Null means the weakly held target has been collected. The target is read once, so it
		// stays alive until its field has been read.
		object target = (fieldInfo.IsStatic ? null : instance.Target);
		if (!fieldInfo.IsStatic && target == null)
		{
			return null;
		}
		if (fieldInfo.FieldType == typeof(Vector3))
		{
			Vector3 vector = (Vector3)fieldInfo.GetValue(target);
			return new object[3] { vector.x, vector.y, vector.z };
		}
		return new object[1] { fieldInfo.GetValue(target) };
	}
}
