using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Basics
{
	/// <summary>
	/// BinaryFormatter capable of serializing recursive data containing non-serializable objects.
	/// </summary>
	[LicenseProvider(typeof(BaseLicenseProvider))]
	public class RecurSerializable_BinaryFormatter : ObjectBase, IFormatter
	{
		// *** static part *** /////////////////////////////////////////////
		// static part *** /////////////////////////////////////////////////

		/// <summary>
		/// specifies if the member LoadWithPartialName is available
		/// </summary>
		static bool AssemblyLoadWithPartialNameAvailable;
		/// <summary>
		/// store for the executing assembly
		/// </summary>
		static Assembly ExecutingAssembly;
		static void TypeBuffer_Add(Type type) { lock(TypeBuffer) if (type != null) TypeBuffer.Add(type.FullName, type); }
		static Type TypeBuffer_Get(string Type_FullName)
		{
			lock(TypeBuffer)
			{
				if (TypeBuffer.Contains(Type_FullName))
					return TypeBuffer[Type_FullName] as Type;

				return null;
			}
		}
		static void TypeBuffer_Clear() { lock(TypeBuffer) { TypeBuffer.Clear(); } }
		
		/// <summary>
		/// a buffer which buffers the types already loaded 
		/// </summary>
		static Hashtable TypeBuffer;

		/// <summary>
		/// adds a replacement record for a type that was not found
		/// </summary>
		/// <param name="TypeFullName_Ask">full type name of the type which is asked</param>
		/// <param name="TypeFullName_Replacement">full type name of the type which is used as replacement</param>
		public static void TypeNameReplacementTable_Add(string TypeFullName_Ask, string TypeFullName_Replacement)
			{ lock(TypeNameReplacementTable) TypeNameReplacementTable.Add(TypeFullName_Ask, TypeFullName_Replacement); }
		/// <summary>
		/// tries to replace a missing type by using the replacement table 
		/// </summary>
		/// <param name="TypeFullName_Ask">full type name of the type which is asked</param>
		/// <returns>if table contains replacement for the asked type it will be returned, otherwise the asked type is the result</returns>
		static string TypeNameReplacementTable_Get(string TypeFullName_Ask)
		{
			lock(TypeNameReplacementTable)
			{
				if (TypeNameReplacementTable.Contains(TypeFullName_Ask))
					return TypeNameReplacementTable[TypeFullName_Ask] as string;

				return TypeFullName_Ask;
			}
		}
		public static void TypeNameReplacementTable_Clear() { lock(TypeNameReplacementTable) { TypeNameReplacementTable.Clear(); } }
		
		/// <summary>
		/// provides type string replacement if type could not be loaded
		/// </summary>
		static Hashtable TypeNameReplacementTable;

		/// <summary>
		/// adds a conversion record for a type that should be converted into another one;
		/// note that the destination type has to implement the 'ITypeConversion' interface
		/// </summary>
		/// <param name="TypeAssemblyQualifiedName_From">assembly qualified name of the type which is converted</param>
		/// <param name="TypeAssemblyQualifiedName_To">assembly qualified name of the type which is used as replacement;
		/// note that the destination type has to implement the 'ITypeConversion' interface</param>
		public static void TypeConversionTable_Add(string TypeAssemblyQualifiedName_From, string TypeAssemblyQualifiedName_To)
		{
			lock(TypeConversionTable)
			{
				Type Type_From = Type_GetType(TypeAssemblyQualifiedName_From);
				if (Type_From == null) throw new Exception("RecurSerializable_BinaryFormatter.TypeConversionTable_Add: Unable to load type '" + TypeAssemblyQualifiedName_From.Split(',')[0] + "'.");
				Type Type_To = Type_GetType(TypeAssemblyQualifiedName_To);
				if (Type_To == null) throw new Exception("RecurSerializable_BinaryFormatter.TypeConversionTable_Add: Unable to load type '" + TypeAssemblyQualifiedName_To.Split(',')[0] + "'.");
				if (Type_To.GetConstructor(new Type[]{}) == null) throw new Exception("RecurSerializable_BinaryFormatter.TypeConversionTable_Add: Type '" + TypeAssemblyQualifiedName_To.Split(',')[0] + "' does not implement a standard constructor required for type conversion.");
				if (!typeof(ITypeConversion<>).MakeGenericType(Type_From).IsAssignableFrom(Type_To)) throw new Exception("RecurSerializable_BinaryFormatter.TypeConversionTable_Add: Type '" + TypeAssemblyQualifiedName_To.Split(',')[0] + "' is not assignable to '" + typeof(ITypeConversion<>).MakeGenericType(Type_From).FullName + ".");

				TypeConversionTable.Add(TypeAssemblyQualifiedName_From, TypeAssemblyQualifiedName_To);
			}
		}
		public static void TypeConversionTable_Add(Type Type_From, Type Type_To) { TypeConversionTable_Add(Type_From.AssemblyQualifiedName, Type_To.AssemblyQualifiedName); }
		/// <summary>
		/// gets conversion information for a type that is converted
		/// </summary>
		/// <param name="TypeAssemblyQualifiedName_From">assembly qualified name of the type which is converted</param>
		/// <returns>if table contains conversion for the type, the corresponding destination type is returned, otherwise null;
		/// note that the destination type has to implement the 'ITypeConversion' interface</returns>
		public static string TypeConversionTable_Get(string TypeAssemblyQualifiedName_From)
		{
			lock(TypeConversionTable)
			{
				if (TypeConversionTable.Contains(TypeAssemblyQualifiedName_From))
					return TypeConversionTable[TypeAssemblyQualifiedName_From] as string;

				return null;
			}
		}
		public static string TypeConversionTable_Get(Type Type_From) { return TypeConversionTable_Get(Type_From.AssemblyQualifiedName); }
		public static void TypeConversionTable_Clear() { lock(TypeConversionTable) { TypeConversionTable.Clear(); } }
		
		/// <summary>
		/// provides type conversions
		/// </summary>
		static Hashtable TypeConversionTable;

		public static Type Type_GetType(string s_objType)
		{
			if (s_objType==null) return null;
			if (s_Null.CompareTo(s_objType)==0) return null;

			s_objType = TypeNameReplacementTable_Get(s_objType);
			string[] sArr = s_objType.Split(',');
			string s_objType_name = sArr[0];
			Type objType;

			objType = TypeBuffer_Get(s_objType_name);
			if (objType!=null) return objType;

			if (sArr.Length<2) return null;
			objType = Type.GetType(s_objType_name + "," + sArr[1], false/*throwOnError*/);			
			if (objType==null)
			{
				objType = ExecutingAssembly.GetType(s_objType_name + "," + sArr[1]);
				if (objType==null)
				{
					if (AssemblyLoadWithPartialNameAvailable)
					{
						Assembly assembly = (Assembly)typeof(Assembly).InvokeMember("LoadWithPartialName", BindingFlags.InvokeMethod, null, null, new object[]{sArr[1]});
						if (assembly!=null) objType = assembly.GetType(s_objType_name);
					}
				}
			}
			if (objType==null)
			{
				Uri uri;
				if (sArr.Length>2 && Uri.TryCreate(sArr[2], UriKind.Absolute, out uri))
				{
					if (File.Exists(uri.AbsolutePath))
					{
						Assembly assembly = Assembly.LoadFile(uri.AbsolutePath);
						if (assembly!=null) objType = assembly.GetType(s_objType_name);
					}
					else
					{
						string fname = Path.Combine(InitialDirectory, Path.GetFileName(uri.AbsolutePath));
						if (File.Exists(fname))
						{
							Assembly assembly = Assembly.LoadFile(fname);
							if (assembly!=null) objType = assembly.GetType(s_objType_name);
						}
					}
				}
			}
			TypeBuffer_Add(objType);
			return objType;
		}

		static string InitialDirectory
		{
			get { if (InitialDirectory_ == null) InitialDirectory_ = Path.GetDirectoryName(Environment.CommandLine.Replace("\"", "").Trim()); return InitialDirectory_; }
		}
		static string InitialDirectory_;

		// *** constructors *** ////////////////////////////////////////////
		// constructors *** ////////////////////////////////////////////////

		static RecurSerializable_BinaryFormatter()
		{
			TypeBuffer = new Hashtable();
			TypeNameReplacementTable = new Hashtable();
			TypeConversionTable = new Hashtable();
			AssemblyLoadWithPartialNameAvailable = typeof(Assembly).GetMember("LoadWithPartialName") != null;
			ExecutingAssembly = Assembly.GetExecutingAssembly();
		}

		public RecurSerializable_BinaryFormatter() : this(new StreamingContext(StreamingContextState.Persistence)) { }
		public RecurSerializable_BinaryFormatter(IStreamingContext Context)
		{
			this.Context = Context;
		}
		~RecurSerializable_BinaryFormatter()
		{
			Dispose();
		}

		// *** properties & indexers ***** /////////////////////////////////
		// properties & indexers *** ///////////////////////////////////////

		public const string s_Null = "NN";
		const string prefix_IsNull = "0";
		const string prefix_ObjType = "2";
		const string prefix_Obj = "3";
		public ISerializationBinder Binder
		{
			set {; } get { return null; }
		}
		public IStreamingContext Context
		{
			set { Context_ = value; }
			get { return Context_; }
		}
		public ISurrogateSelector SurrogateSelector
		{
			set {; } get { return null; }
		}

		// *** methods *** /////////////////////////////////////////////////
		// methods *** /////////////////////////////////////////////////////

		public void Serialize(Stream serializationStream, Object obj)
		{
			if (!serializationStream.CanWrite) ExceptionRequest("RecurSerializable_BinaryFormatter.Serialize: Write exception, provided stream unable to write.");
			else
			{
				ISerializationInfo info = new SerializationInfoSerializable(serializationStream, Context_);
				ExceptionInvoker_Add(info);
				try
				{
					bool IsNull = obj == null;
					info.AddValue(prefix_IsNull, IsNull);
					if (!IsNull)
					{
						info.AddValue(prefix_ObjType, obj.GetType());
						info.AddValue(prefix_Obj, obj);
					}
				}
				finally { ExceptionInvoker_Remove(info); }
			}
		}
		public object Deserialize(Stream serializationStream)
		{
			if (!serializationStream.CanRead)
			{
				ExceptionRequest("BinaryDataSerializableFormatter.Deserialize: Read exception, provided stream cannot read.");
				return null;
			}
			ISerializationInfo info = new SerializationInfoSerializable(serializationStream, new StreamingContext(StreamingContextState.Persistence));
			ExceptionInvoker_Add(info);
			object Obj = null;
			bool IsNull = info.GetBoolean(prefix_IsNull);
			if (!IsNull)
			{
				Type ObjType = info.GetValue(prefix_ObjType, typeof(Type)) as Type;
				if (ObjType == null)
				{			
					ExceptionRequest("BinaryDataSerializableFormatter.Deserialize: Type exception, cannot access object type.");
					ExceptionInvoker_Remove(info);
					return null;
				}
				info.FullTypeName = ObjType.FullName;
				info.AssemblyName = ObjType.Assembly.GetName().Name;
				Obj = info.GetValue(prefix_Obj, ObjType);
			}
			ExceptionInvoker_Remove(info); 
			return Obj;
		}

		public override void Dispose()
		{
			if (Disposed) return;
			base.Dispose();
			Context_ = null;
		}

		// *** member vars *** /////////////////////////////////////////////
		// member vars *** /////////////////////////////////////////////////

		private IStreamingContext Context_;
	}
}
