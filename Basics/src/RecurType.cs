/*
 * Reflection helpers that look for and call an instance constructor, public or not, that either
 * takes no arguments or takes one argument of a given interface type. The Instantiate overloads
 * without a requester create a temporary ExceptionCollector, pass it to the overload that takes
 * one, and dispose it afterwards. The failures these methods check for are reported through the
 * requester and give null instead of an object.
 */
using System;
using System.Reflection;

namespace Basics
{/// <summary>
	/// Type based recursive functionality.
	/// </summary>
	public class RecurType
	{
		public static bool CtorAvailable(Type ObjectType, Type InterfaceType)
		{
			if (ObjectType == null) return false;

			// Searches public and non-public instance constructors for a one-parameter signature
			// of InterfaceType; a null ObjectType has already returned false without any
			// reflection.
			ConstructorInfo ctor = ObjectType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { InterfaceType }, null);

			return ctor != null;
		}
		public static bool CtorStandardAvailable(Type ObjectType)
		{
			if (ObjectType == null) return false;

			ConstructorInfo ctor = ObjectType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { }, null);

			return ctor != null;
		}

		public static object Instantiate(Type ObjectType, Type InterfaceType, object RecurObject)
		{
			ExceptionCollector ec = new ExceptionCollector();
			object ret = Instantiate(ObjectType, InterfaceType, RecurObject, ec);
			ec.Dispose();
			return ret;
		}
		public static object Instantiate(Type ObjectType, Type InterfaceType, object RecurObject, IExceptionRequester ec)
		{
			if (ObjectType == null) return null;

			// The argument is checked against the interface first, so a mismatched RecurObject is
			// reported and null returned before any constructor lookup or invoke.
			if (!InterfaceType.IsAssignableFrom(RecurObject.GetType()))
			{
				ec.ExceptionRequest("RecurType.Instantiate: Recur object type '" + RecurObject.GetType().Name + "' is not assignable to interface type '" + InterfaceType.Name + "'.");
				return null;
			}

			ConstructorInfo ctor = ObjectType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { InterfaceType }, null);
			if (ctor == null)
			{
				ec.ExceptionRequest("RecurType.Instantiate: Recur object type '" + ObjectType.GetType().Name + "' does not provide a constructor with single argument of the interface type '" + InterfaceType.Name + "'.");
				return null;
			}

			// Exceptions thrown by the constructor arrive wrapped by reflection and are passed to
			// ec, after which the method falls through to return null.
			try { return ctor.Invoke(new object[] { RecurObject }); }
			catch (Exception e) { ec.ExceptionRequest(e); }
			return null;
		}

		public static object Instantiate(Type ObjectType)
		{
			ExceptionCollector ec = new ExceptionCollector();
			object ret = Instantiate(ObjectType, ec);
			ec.Dispose();
			return ret;
		}
		public static object Instantiate(Type ObjectType, IExceptionRequester ec)
		{
			if (ObjectType == null) return null;

			// Same lookup with an empty signature, so only a parameterless constructor qualifies.
			ConstructorInfo ctor = ObjectType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { }, null);
			if (ctor == null)
			{
				ec.ExceptionRequest("RecurType.Instantiate: Recur object type '" + ObjectType.GetType().Name + "' does not provide a parameterless standard constructor.");
				return null;
			}

			try { return ctor.Invoke(new object[] { }); }
			catch (Exception e) { ec.ExceptionRequest(e); }
			return null;
		}
	}
}
