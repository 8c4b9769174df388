// Stand-in for NGUI's EventDelegate: a target MonoBehaviour and a method name, called by reflection
// with its parameters' values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[Serializable]
	public class Parameter
	{
		/// <summary>
		/// This stub's Parameter holds only a fixed value. NGUI's Parameter can instead read its
		/// value from a field or property of a linked object, and this stub cannot do that.
		/// </summary>
		public object value;
		public System.Type expectedType = typeof(void);
	}

	public MonoBehaviour target;
	public string methodName;
	Parameter[] methodParameters;

	// copied by Instantiate with a button, as Unity's serializer does
	public EventDelegate()
	{
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public Parameter[] parameters
	{
		get
		{
			if (methodParameters == null)
			{
				MethodInfo method = FindMethod();
				ParameterInfo[] infos = method == null ? new ParameterInfo[0] : method.GetParameters();
				methodParameters = infos.Select(p => new Parameter { expectedType = p.ParameterType }).ToArray();
			}
			return methodParameters;
		}
	}

	MethodInfo FindMethod()
	{
		if (target is null || string.IsNullOrEmpty(methodName)) return null;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			MethodInfo found = t.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && !m.IsGenericMethodDefinition);
			if (found != null) return found;
		}
		return null;
	}

	public bool Execute()
	{
		if (!target) return false;
		MethodInfo method = FindMethod();
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
			return false;
		}
		object[] args = method.GetParameters().Length == 0 ? null : parameters.Select(p => p.value).ToArray();
		try { method.Invoke(target, args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToList())
			del?.Execute();
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}
}
