/*
 * Writes and reads a sequential binary stream of named values through a BinaryWriter and a
 * BinaryReader over one stream. Each value is preceded by its name string, which the reader
 * compares with the name it asks for, so values must be read in the same order and under the same
 * names as they were written. Object-typed values go through AddValue(string, object) and
 * GetValue, which store an Int32 case tag under name+"0" and the payload under name+"1". Both
 * directions record each distinct non-null object in al_Obj in first-seen order, so a repeat is
 * written as a Doublet holding its list index and comes back as the same instance, keeping shared
 * and circular references. Serializable objects write their members back through this same
 * instance, and on reading they are rebuilt by a constructor or by SetObjectData, then optionally
 * swapped for a conversion target through ITypeConversion<T>.CopyFrom.
 */
namespace Basics {
  using System;
  using System.Reflection;
  using System.Collections;
  using System.IO;

//==============================================================================================


    // Structure of written data:
    //   name+ObjTypeCase:Int32 value as described below e.g.: uiTestData0:2
    //
    //   ObjTypeCase.Object:         Type_serialized        object_serialized
    //   ObjTypeCase.Object (dbl):   Index of other object name+1Value as Int32
    //   ObjTypeCase.Null:           Nothing   
    //   
    //   All other objects:          e.g.  uiTestData1:Int32  operation_number at index 1,
    //                                uiTestData2:String 'fdac' at index 2
    //                                uiTestData3:bool
    //   Remark: Names+ObjTypeCase (res. name+0:ObjTypeCase.Object and  name+1:Type in case
    //           of a serialized objet) are tags to retrieve the information.
    
    public class SerializationInfoSerializable : ObjectBase, ISerializationInfo, IDisposable {
      /// <summary>
      /// Its CanWrite and CanRead decide which of BinWriter and BinReader exist, so a write-only
      /// stream supports only the AddValue side and a read-only one only the Get side.
      /// </summary>
      System.IO.Stream       stream;
      /// <summary>
      /// Passed unchanged to every GetObjectData, SetObjectData and deserialization constructor
      /// this instance calls.
      /// </summary>
      IStreamingContext      StreamingContext;
      // ArrayList of all read objects to avoid double copies caused by circular references
      // The objects stored can be IRecurSerializable or any other type.
      ArrayList              al_Obj;
      public SerializationInfoSerializable(System.IO.Stream stream, IStreamingContext StreamingContext) {
        this.stream                  = stream;
        this.StreamingContext        = StreamingContext;
        // Both AddValue and GetValue add to al_Obj, so Doublet indices only line up when one
        // instance is used for a single direction, even on a stream that can both read and write.
        if (stream.CanWrite) BinWriter = new BinaryWriter(stream);
        if (stream.CanRead ) BinReader = new BinaryReader(stream);
        // 128 is only the starting capacity and the list grows as needed; entry i is the i-th
        // distinct non-null object seen, the number a Doublet entry stores.
        this.al_Obj                  = new ArrayList(128);
      }
      public bool CanWrite {get {return stream.CanWrite;}}
      public bool CanRead  {get {return stream.CanRead; }}
      //-------------------------------------------------
      private bool ReadNameVerification(string name) {
        // Reads the next length-prefixed name and compares it with the requested one, e.g. a
        // request for 'a0' against a stream holding 'b0' is a mismatch; the name bytes are
        // consumed either way, and a failed read or a mismatch goes to ExceptionRequest and yields
        // false.
        string StreamName = string.Empty;
        try                                {StreamName = this.BinReader.ReadString();}
        catch(Exception exc) {this.ExceptionRequest("RecurSerializable_BinaryFormatter.ReadNameVerification: Exception verifying name of value '"+name+"'." , exc); return false;}
        // string.CompareTo is a culture-sensitive comparison; only a result of 0 counts as a
        // match.
        if (name.CompareTo(StreamName) != 0) {this.ExceptionRequest("RecurSerializable_BinaryFormatter.ReadNameVerification: Mismatch reading value name; reader requested '" + name + "' (read from stream '" + StreamName + "')."); return false;}
        return true;
      }
      //-------------------------------------------------
      private Object VerifiedObj(Object obj, Type type) {
        // Null passes through unchecked; a non-null object must be assignable to the requested
        // type, e.g. a derived class for a base-class request, otherwise ExceptionRequest is
        // called and null is returned.
        if (obj == null) return null;
        Type T = obj.GetType();
        if (!type.IsAssignableFrom(T)) {this.ExceptionRequest("SerializationInfoSerializable.VerifiedObj: Deserialized object of type '" + T.FullName + "' cannot be casted to '" + type.FullName + "'."); return null;}
        return obj;
      }
      //-------------------------------------------------
      private static long Length {get {return Length_;}}
      //-------------------------------------------------
      public IStreamingContext Context {get {return this.StreamingContext;}}
      //-------------------------------------------------
      public object GetEnumerator() {// used only for internal BinaryFormatter application
        return null;
      }
      //-------------------------------------------------
      public T GetValue<T>(string name) {return (T)GetValue(name, typeof(T));}
      /// <summary>
      /// Reads one entry written by AddValue(string, object): the Int32 case tag, then for most
      /// cases a payload; for name 'p' the tag is 'p0' and the payload 'p1'. GetValue&lt;T&gt;
      /// casts this result, so a null result for a value-type T fails at the unboxing cast.
      /// </summary>
      public object GetValue(string name, Type type) {
        // name+0.ToString() is string concatenation, so 'p' becomes 'p0', never an arithmetic sum.
        ObjTypeCase objTypeCase = (ObjTypeCase)this.GetInt32(name+0.ToString());
        // A Null entry consists of the tag alone, so nothing more is read.
        if (objTypeCase == ObjTypeCase.Null) return null;
        // A repeat of an object written earlier: the payload is its al_Obj index, and the instance
        // already rebuilt at that index is returned without reading anything else.
        if (objTypeCase == ObjTypeCase.Doublet) {
          int iidx = this.GetInt32(name+1.ToString());
          // An index at or past Count points to an object whose slot has not been reserved yet on
          // the reading side.
          if (iidx >= al_Obj.Count) {this.ExceptionRequest("SerializationInfoSerializable.GetValue: Deserilized doublet object (serialization name " + name+"; target type '"+ type.FullName+ "') not found in object stack (possible circular reference in ctor)."); return null;}
          // A reserved slot stays null while its object is still being built by a constructor,
          // e.g. an ISerializable whose members refer back to itself.
          if (al_Obj[iidx] == null) {this.ExceptionRequest("SerializationInfoSerializable.GetValue: Deserilized doublet object (serialization name " + name+"; target type '"+ type.FullName+ "') is not yet fully deserialized (circular reference in ctor)."); return null;}
          return VerifiedObj(al_Obj[iidx], type);
        }
        // Deserialized value
        object    obj   = null;
        Type      T     = null;
        // The slot is reserved before the payload is read so this object gets the index the writer
        // gave it; the writer adds val to al_Obj before its payload too, so nested objects take
        // later indices on both sides. Example: A at 0, its member B at 1, and B's back-reference
        // to A read as Doublet 0.
        int       iAdd  = al_Obj.Count;
        al_Obj.Add(null); // reserve (for ctor referencing during deserialization)
        switch(objTypeCase) {
          case ObjTypeCase.ArrayInt32:    obj = GetArrayInt32   (name + 1.ToString()); break;
          case ObjTypeCase.ArrayUInt32:   obj = GetArrayUInt32  (name + 1.ToString()); break;
          case ObjTypeCase.ArraySingle:   obj = GetArraySingle  (name + 1.ToString()); break;
          case ObjTypeCase.ArraySByte:    obj = GetArraySByte   (name + 1.ToString()); break;
          case ObjTypeCase.ArrayInt64:    obj = GetArrayInt64   (name + 1.ToString()); break;
          case ObjTypeCase.ArrayDouble:   obj = GetArrayDouble  (name + 1.ToString()); break;
          case ObjTypeCase.ArrayBoolean:  obj = GetArrayBoolean (name + 1.ToString()); break;
          case ObjTypeCase.ArrayDateTime: obj = GetArrayDateTime(name + 1.ToString()); break;
          case ObjTypeCase.ArrayUInt16:   obj = GetArrayUInt16  (name + 1.ToString()); break;
          case ObjTypeCase.ArrayDecimal:  obj = GetArrayDecimal (name + 1.ToString()); break;
          case ObjTypeCase.ArrayUInt64:   obj = GetArrayUInt64  (name + 1.ToString()); break;
          case ObjTypeCase.ArrayString:   obj = GetArrayString  (name + 1.ToString()); break;
          case ObjTypeCase.ArrayChar:     obj = GetArrayChar    (name + 1.ToString()); break;
          case ObjTypeCase.ArrayInt16:    obj = GetArrayInt16   (name + 1.ToString()); break;
          case ObjTypeCase.ArrayByte:     obj = GetArrayByte    (name + 1.ToString()); break;
          case ObjTypeCase.ArrayType:     obj = GetArrayType    (name + 1.ToString()); break;
          case ObjTypeCase.ArrayObject:   obj = GetArrayObject  (name + 1.ToString()); break;
          // A Type entry is a type-name string under name+'1', resolved by GetType(string).
          case ObjTypeCase.Type:          obj = GetType         (name + 1.ToString()); break;
          case ObjTypeCase.Guid:          obj = GetGuid         (name + 1.ToString()); break;
          case ObjTypeCase.Enum:          obj = GetEnum         (name + 1.ToString()); break;

          case ObjTypeCase.Object: {
            // The type name under name+'1' picks the class to build; a null name yields null and
            // leaves the reserved slot null.
            if ((T = GetType(name + 1.ToString())) == null) return null;
            // The conversion table maps the stored type to a replacement type; when one is found,
            // the object built below is copied into a new instance of it, and that instance is
            // returned instead.
            Type             Tcvt    = RecurSerializable_BinaryFormatter.Type_GetType(RecurSerializable_BinaryFormatter.TypeConversionTable_Get(T));// is not null in case type-conversion
            object           cvt     = null;
            if (Tcvt != null) {
              // The conversion target is created with its parameterless constructor, public or
              // not, before the source object is built, so it already exists when
              // IRecurSerializable members are read.
              ConstructorInfo ctorcvt = Tcvt.GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[]{}, null); // standard constructor
              if (ctorcvt == null) {this.ExceptionRequest("SerializationInfoSerializable.GetValue: Conversion target class '" + Tcvt.FullName + "' does not implement parameterless standard constructor, conversion source type '" + T.FullName + "' ") ; return null;}
              cvt = ctorcvt.Invoke(new object[]{});
            }
            // ISerializable classes are rebuilt by a constructor taking (ISerializationInfo,
            // IStreamingContext) that reads its own members from this instance; its slot stays
            // null during that call, so a member referring back to it hits the null-slot check
            // above.
            if (typeof(ISerializable).IsAssignableFrom(T)) {
              ConstructorInfo ctor = T.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{typeof(ISerializationInfo), typeof(IStreamingContext)}, null); // standard constructor
              if (ctor == null) {this.ExceptionRequest("SerializationInfoSerializable.GetValue: Class '" + T.FullName + "' does not implement parameterless standard constructor as needed to deserialize IRecurSerializable objects."); return null;}
              obj = ctor.Invoke(new Object[] {this, StreamingContext});
              // CopyFrom is looked up on ITypeConversion<T> for the stored type T and invoked on
              // cvt, so the target class must implement that interface for T; cvt then becomes the
              // result.
              if (cvt != null) {Type ITC = typeof(ITypeConversion<>).MakeGenericType(new System.Type[] {T}); ITC.GetMethod("CopyFrom").Invoke(cvt, new Object[]{obj}); obj = cvt;}
            }
            else {
              ConstructorInfo ctor = T.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{}, null); // standard constructor
              if (ctor == null) {this.ExceptionRequest("SerializationInfoSerializable.GetValue: Class '" + T.FullName + "' does not implement parameterless standard constructor as needed to deserialize IRecurSerializable objects."); return null;}
              // A class that is neither ISerializable nor IRecurSerializable gets no member data
              // here, matching the writer, which stores only its type, so it keeps whatever its
              // parameterless constructor set.
              obj = ctor.Invoke(new Object[] {});
              // IRecurSerializable objects are placed in their slot before SetObjectData reads
              // their members, so back-references inside resolve to this instance; with a
              // conversion the slot holds cvt, which those references receive while it is still
              // empty, before CopyFrom fills it.
              if (obj is IRecurSerializable) {
                if (cvt != null) al_Obj[iAdd] = cvt; // if there is a conversion then cvt is obj later; else obj will be replace at the end (else branch)
                else             al_Obj[iAdd] = obj;
                (obj as IRecurSerializable).SetObjectData(name, this, this.StreamingContext);
              }
              if (cvt != null) {Type ITC = typeof(ITypeConversion<>).MakeGenericType(new System.Type[] {T}); ITC.GetMethod("CopyFrom").Invoke(cvt, new Object[]{obj}); obj = cvt;}
            }
          } break;
          // A tag value with no case here, e.g. one read from a misaligned stream, is reported and
          // yields null.
          default: {this.ExceptionRequest("SerializationInfoSerializable.GetValue: Unhandled object type '" + Enum.GetName(typeof(ObjTypeCase), objTypeCase) + "'."); return null;}
        }
        al_Obj[iAdd] = obj; // exchange before ctor (and cvt) with final created and initialized
        // The type check runs after the slot is filled, so an object that fails it is still
        // returned to later Doublet entries that point to it.
        return VerifiedObj(obj, type);
      }
      /// <summary>
      /// Reads the layout written by AddValue(string, Object[]) and AddValueArray: element type
      /// under name, then raw Int32 length and lower bound, then each element through GetValue
      /// under name+i. ArrayList.ToArray(T) gives an array whose element type is T, e.g. string[]
      /// for T = string; a null element type yields null.
      /// </summary>
      public object      GetArrayObject(string name) {Type T = GetType(name);if (T == null) return null; int iDim = BinReader.ReadInt32();int iLBnd = BinReader.ReadInt32();object o; ArrayList al = new ArrayList(); for (int i = 0; i < iDim; i++) {o = GetValue(name + i.ToString(), T);al.Add(o);}return al.ToArray(T);}
      /// <summary>
      /// Each typed array reader checks the name, reads an Int32 count and then that many elements
      /// in the encoding its AddValue counterpart used; on a name mismatch it returns null.
      /// </summary>
      public int[]       GetArrayInt32   (string name) {if (!ReadNameVerification(name)) return null; int[] pv   = new int[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i]    = BinReader.ReadInt32(); return pv;}
      public uint[]      GetArrayUInt32  (string name) {if (!ReadNameVerification(name)) return null; uint[] pv  = new uint[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i]   = BinReader.ReadUInt32(); return pv;}
      public float[]     GetArraySingle  (string name) {if (!ReadNameVerification(name)) return null; float[] pv = new float[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i]  = BinReader.ReadSingle(); return pv;}
      public sbyte[]     GetArraySByte   (string name) {if (!ReadNameVerification(name)) return null; sbyte[] pv= new sbyte[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i]  = BinReader.ReadSByte(); return pv;}
      public long[]      GetArrayInt64   (string name) {if (!ReadNameVerification(name)) return null; long[] pv = new long[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i]  = BinReader.ReadInt64(); return pv;}
      public double[]    GetArrayDouble  (string name) {if (!ReadNameVerification(name)) return null; double[] pv=new double[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i] = BinReader.ReadDouble();return pv;}
      public bool[]      GetArrayBoolean (string name) {if (!ReadNameVerification(name)) return null; bool[] pv  = new bool[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i] = BinReader.ReadBoolean(); return pv;}
      /// <summary>
      /// DateTime values are stored as Ticks, so the rebuilt values have DateTimeKind.Unspecified.
      /// </summary>
      public DateTime[]  GetArrayDateTime(string name) {if (!ReadNameVerification(name)) return null; DateTime[] pv=new DateTime[BinReader.ReadInt32()];for (int i = 0; i < pv.Length; i++) pv[i] = new DateTime(BinReader.ReadInt64());return pv;}
      public ushort[]    GetArrayUInt16  (string name) {if (!ReadNameVerification(name)) return null; ushort[] pv=new ushort[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i] = BinReader.ReadUInt16(); return pv;}
      /// <summary>
      /// Decimals are stored as ToString text and parsed with decimal.Parse, both using the current
      /// culture, so writer and reader need compatible number formats.
      /// </summary>
      public decimal[]   GetArrayDecimal (string name) {if (!ReadNameVerification(name)) return null; decimal[] pv=new decimal[BinReader.ReadInt32()];for (int i = 0; i < pv.Length; i++) pv[i] = decimal.Parse(BinReader.ReadString());return pv;}
      public ulong[]     GetArrayUInt64  (string name) {if (!ReadNameVerification(name)) return null; ulong[] pv= new ulong[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i] =  BinReader.ReadUInt64(); return pv;}
      public string[]    GetArrayString  (string name) {if (!ReadNameVerification(name)) return null; string[] pv=new string[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i] =  BinReader.ReadString(); return pv;}
      /// <summary>
      /// ReadChars takes a character count, matching the writer, which stores the Length and then
      /// the chars in the writer's encoding.
      /// </summary>
      public char[]      GetArrayChar    (string name) {if (!ReadNameVerification(name)) return null; return BinReader.ReadChars(BinReader.ReadInt32());}
      public short[]     GetArrayInt16   (string name) {if (!ReadNameVerification(name)) return null; short[] pv= new short[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i]  = BinReader.ReadInt16(); return pv;}
      /// <summary>
      /// The bytes follow the count unchanged.
      /// </summary>
      public byte[]      GetArrayByte    (string name) {if (!ReadNameVerification(name)) return null; return BinReader.ReadBytes(BinReader.ReadInt32());}
      /// <summary>
      /// Each element is a 'FullName,AssemblyName' string, or the s_Null marker for a null element,
      /// resolved through Type_GetType.
      /// </summary>
      public Type[]      GetArrayType    (string name) {if (!ReadNameVerification(name)) return null; Type[] pv= new Type[BinReader.ReadInt32()]; for (int i = 0; i < pv.Length; i++) pv[i]  = RecurSerializable_BinaryFormatter.Type_GetType(BinReader.ReadString()); return pv;}
      /// <summary>
      /// Scalars are stored as the name followed directly by the BinaryWriter encoding of the
      /// value, e.g. an int as four little-endian bytes.
      /// </summary>
      public int         GetInt32   (string name) {if (!ReadNameVerification(name)) return 0;     return BinReader.ReadInt32();}
      public uint        GetUInt32  (string name) {       ReadNameVerification(name); return BinReader.ReadUInt32();}
      public float       GetSingle  (string name) {       ReadNameVerification(name); return BinReader.ReadSingle();}
      public sbyte       GetSByte   (string name) {       ReadNameVerification(name); return BinReader.ReadSByte();}
      public long        GetInt64   (string name) {       ReadNameVerification(name); return BinReader.ReadInt64();}
      public double      GetDouble  (string name) {       ReadNameVerification(name); return BinReader.ReadDouble();}
      public bool        GetBoolean (string name) {       ReadNameVerification(name); return BinReader.ReadBoolean();}
      /// <summary>
      /// A DateTime is stored as its Int64 Ticks under the same name, so it is read through
      /// GetInt64.
      /// </summary>
      public DateTime    GetDateTime(string name) {                                   return new DateTime(GetInt64(name));}
      public ushort      GetUInt16  (string name) {       ReadNameVerification(name); return BinReader.ReadUInt16();}
      public decimal     GetDecimal (string name) {       ReadNameVerification(name); return decimal.Parse(BinReader.ReadString());}
      public ulong       GetUInt64  (string name) {       ReadNameVerification(name); return BinReader.ReadUInt64();}
      /// <summary>
      /// Strings carry a leading bool that is true for null, so null and the empty string stay
      /// distinct.
      /// </summary>
      public string      GetString  (string name) {       ReadNameVerification(name); if (BinReader.ReadBoolean()) return null; else return BinReader.ReadString();}
      public char        GetChar    (string name) {       ReadNameVerification(name); return BinReader.ReadChar();}
      public short       GetInt16   (string name) {       ReadNameVerification(name); return BinReader.ReadInt16();}
      public byte        GetByte    (string name) {       ReadNameVerification(name); return BinReader.ReadByte();}
      /// <summary>
      /// A null name string means a null Type; a name that does not resolve throws, and the message
      /// shows only the part before the first comma, which is the full type name.
      /// </summary>
      public System.Type GetType    (string name) {string newname = this.GetString(name); if (newname == null) return null; Type t = RecurSerializable_BinaryFormatter.Type_GetType(newname); if (t == null) throw new Exception("SerializationInfoSerializable.GetType: Unable to load type '" + newname.Split(new char[]{','})[0] + "'."); else return t;}
      /// <summary>
      /// A Guid is stored as its string form under name.
      /// </summary>
      public System.Guid GetGuid    (string name) {return new Guid(GetString(name));}
      /// <summary>
      /// The enum type comes first under name, then the member text with no name tag of its own,
      /// parsed by Enum.Parse against that type.
      /// </summary>
      public System.Enum GetEnum    (string name) {System.Type t = GetType(name); return Enum.Parse(t, BinReader.ReadString()) as Enum;}
      //------------------------ AddValue ------------------------------
      public void AddValue(string name, Object[] val) {
        // Writes the element type under name, then raw Int32 length and lower bound with no name
        // tag, then each element through AddValue(string, object) as name+i, so element 0 of 'a1'
        // gets the tag 'a100'. A null array writes only a null type, which GetArrayObject reads
        // back as null.
        if (val != null) {
          this.AddValue(name, val.GetType().GetElementType());
          this.BinWriter.Write(val.Length);
          int iLBnd = val.GetLowerBound(0);
          this.BinWriter.Write(iLBnd);
          // Elements are taken from iLBnd + i so an array with a non-zero lower bound is walked
          // from its first element, while the names still count from 0.
          for (int i = 0; i < val.Length; i++) this.AddValue(name + i.ToString(), val[iLBnd + i]);
        } else this.AddValue(name, null as System.Type);
      }
      private void AddValueArray(string name, Array val) {
        // The layout holds one dimension, and only objects, Guids and enums can be written as elements;
        // any other array is stored as null, as before.
        Type TE = val.GetType().GetElementType();
        // E.g. an object[,] or an array of a non-enum struct is stored as a null type, while a
        // string[][] passes because its elements are arrays, a reference type.
        if (val.Rank != 1 || (TE.IsValueType && TE != typeof(Guid) && !TE.IsEnum)) {this.AddValue(name, null as System.Type); return;}
        this.AddValue(name, TE);
        this.BinWriter.Write(val.Length);
        this.BinWriter.Write(val.GetLowerBound(0));
        int i = 0;
        // foreach walks a one-dimensional array in order and i counts from 0 whatever the lower
        // bound, matching the element names GetArrayObject asks for.
        foreach (object o in val) {this.AddValue(name + i.ToString(), o); i++;}
      }
      public void AddValue(string name, object val, Type type) {this.AddValue(name, val);} // type is encoded in serialized objects, external one not needed
      /// <summary>
      /// Writes each object-typed value as an Int32 ObjTypeCase tag under name+'0' and, except for
      /// Null, a payload under name+'1' whose form depends on the runtime type; GetValue reads the
      /// same layout.
      /// </summary>
      public void AddValue(string name, object val) {
        if (val == null) {
          this.AddValue(name + 0.ToString(), (int)ObjTypeCase.Null);
        }
        else {
          int idx;
          // ArrayList.IndexOf matches by Equals, so besides the same instance, an equal value
          // already written, such as an equal string or boxed Guid, is also stored as a Doublet
          // and comes back as the earlier instance.
          if ((idx=al_Obj.IndexOf(val)) >= 0) {
            this.AddValue(name + 0.ToString(), (int)ObjTypeCase.Doublet);
            this.AddValue(name + 1.ToString(), idx);
          } else {
            // Added before the payload is written, so an object reached again while writing that
            // payload is found here and stored as a Doublet instead of being written again without
            // end.
            this.al_Obj.Add(val);
            Type T = val.GetType();
                 // The checks run in order: exact primitive, string and Type arrays use their
                 // compact writers, other arrays go through AddValueArray, then Guid, Type and
                 // Enum, then ISerializable before IRecurSerializable, matching the order GetValue
                 // tests them; the two interface cases write the type and let the object write its
                 // own members.
                 if (val is int[])     {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayInt32);    this.AddValue(name + 1.ToString(), val as int[]);}
            else if (T == typeof(uint[]))     {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayUInt32);   this.AddValue(name + 1.ToString(), val as uint[]);}
            else if (T == typeof(float[]))    {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArraySingle);   this.AddValue(name + 1.ToString(), val as float[]);}
            else if (T == typeof(sbyte[]))    {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArraySByte);    this.AddValue(name + 1.ToString(), val as sbyte[]);}
            else if (T == typeof(long[]))     {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayInt64);    this.AddValue(name + 1.ToString(), val as long[]);}
            else if (T == typeof(double[]))   {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayDouble);   this.AddValue(name + 1.ToString(), val as double[]);}
            else if (T == typeof(bool[]))     {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayBoolean);  this.AddValue(name + 1.ToString(), val as bool[]);}
            else if (T == typeof(DateTime[])) {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayDateTime); this.AddValue(name + 1.ToString(), val as DateTime[]);}
            else if (T == typeof(ushort[]))   {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayUInt16);   this.AddValue(name + 1.ToString(), val as ushort[]);}
            else if (T == typeof(decimal[]))  {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayDecimal);  this.AddValue(name + 1.ToString(), val as decimal[]);}
            else if (T == typeof(ulong[]))    {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayUInt64);   this.AddValue(name + 1.ToString(), val as ulong[]);}
            else if (T == typeof(string[]))   {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayString);   this.AddValue(name + 1.ToString(), val as string[]);}
            else if (T == typeof(char[]))     {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayChar);     this.AddValue(name + 1.ToString(), val as char[]);}
            else if (T == typeof(short[]))    {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayInt16);    this.AddValue(name + 1.ToString(), val as short[]);}
            else if (T == typeof(byte[]))     {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayByte);     this.AddValue(name + 1.ToString(), val as byte[]);}
            else if (T == typeof(Type[]))     {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayType);     this.AddValue(name + 1.ToString(), val as Type[]);}
            else if (T.IsArray)               {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.ArrayObject);   this.AddValueArray(name + 1.ToString(), (Array)val);}
            else if (val is Guid)             {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.Guid);          this.AddValue(name + 1.ToString(), (Guid)val);}
            else if (val is Type)             {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.Type);          this.AddValue(name + 1.ToString(), (Type)val);}
            else if (val is Enum)             {this.AddValue(name + 0.ToString(), (int)ObjTypeCase.Enum);          this.AddValue(name + 1.ToString(), (Enum)val);}
            else if (val is ISerializable)    {this.AddValue(name + 0.ToString(),       (int)ObjTypeCase.Object); this.AddValue(name + 1.ToString(), val.GetType()); (val as ISerializable).GetObjectData(this, this.StreamingContext);}
            else if (val is IRecurSerializable){this.AddValue(name + 0.ToString(),       (int)ObjTypeCase.Object); this.AddValue(name + 1.ToString(), val.GetType()); (val as IRecurSerializable).GetObjectData(name, this, this.StreamingContext);}
            else {
              // The fallback needs only a parameterless constructor: it writes the tag and type
              // name but no member data, so the reader gets a freshly constructed instance and the
              // value's fields are not kept.
              ConstructorInfo ctor = val.GetType().GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[]{}, null); // standard constructor
              if (ctor == null) {
                this.ExceptionRequest("SerializationInfoSerializable.AddValue: Serialization exception, value object of the type '" + val.GetType().FullName + "' cannot be serialized (serialization name: '" + name + "'). To be serialized, class must either implement interface ISerializable or IRecurSerializable or (for trivial type serialization) must provide a standard ctor (parameterless).");
                return;
              }
              this.AddValue(name + 0.ToString(), (int)ObjTypeCase.Object); // object write (Deserialize by ctor -> level FullTypeName which is in fact the serialization info label
              this.AddValue(name + 1.ToString(), val.GetType()); // pure unique binary serialization (like BinaryFormatter) because Serializer does not know code to serialize, e.g. external classes. Disadvantage: Easy to convert objects/overwrite classes.
            }
          } // (existing object) else
        } // val != null
      } // AddValue
      //---------------------------------------------------------------
      //------------------------- Arrays ------------------------------
      //---------------------------------------------------------------
      public void AddValue(string name, string[] val) {
        // Typed array writers put the name, the Int32 Length, then each element in BinaryWriter
        // encoding; the dispatcher calls them under the name+'1' tag and the matching GetArray
        // method reads them. Reading val.Length means a null array throws here.
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, ulong[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, uint[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, ushort[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, float[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, sbyte[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, long[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, int[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, short[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, double[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, decimal[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        // Each decimal is written as current-culture text, matching decimal.Parse in
        // GetArrayDecimal.
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i].ToString());
      }
      public void AddValue(string name, DateTime[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        // Only Ticks are written, so each DateTime's Kind is not kept.
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i].Ticks);
      }
      public void AddValue(string name, char[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        // Write(char[]) encodes the chars with the writer's encoding, so the byte count can exceed
        // Length, while the reader counts characters.
        this.BinWriter.Write(val);
      }
      public void AddValue(string name, byte[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        this.BinWriter.Write(val);
      }
      public void AddValue(string name, bool[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        for (int i=0; i<val.Length; i++) this.BinWriter.Write(val[i]);
      }
      public void AddValue(string name, Type[] val) {
        this.BinWriter.Write(name);
        this.BinWriter.Write(val.Length);
        // Types are written as 'FullName,AssemblyName' without the code base that the single-Type
        // writer may add; a null element writes the s_Null marker.
        for (int i=0; i<val.Length; i++) {if (val[i] == null) this.BinWriter.Write(RecurSerializable_BinaryFormatter.s_Null); else this.BinWriter.Write(val[i].FullName + "," + val[i].Assembly.GetName().Name);}
      }
      //---------------------------------------------------------------
      //---------------------------- Singles --------------------------
      //---------------------------------------------------------------
      public void AddValue(string name, string val) {
        // The null flag comes first so GetString knows whether a string follows.
        this.BinWriter.Write(name);
        this.BinWriter.Write(val == null);
        if(val != null) this.BinWriter.Write(val);
      }
      public void AddValue(string name,  ulong val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, uint val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, ushort val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, float val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, sbyte val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, long val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, int val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, short val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, double val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      /// <summary>
      /// Stored as current-culture text and parsed back by GetDecimal.
      /// </summary>
      public void AddValue(string name, decimal val) {this.BinWriter.Write(name); this.BinWriter.Write(val.ToString());}
      /// <summary>
      /// Stored as Ticks through the long overload, which GetDateTime reads through GetInt64.
      /// </summary>
      public void AddValue(string name, DateTime val) {this.AddValue(name, val.Ticks);}
      public void AddValue(string name, char val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, byte val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      public void AddValue(string name, bool val) {this.BinWriter.Write(name); this.BinWriter.Write(val);}
      /// <summary>
      /// Types are stored as 'FullName,AssemblyName', with ',CodeBase' appended when the assembly
      /// is not in the GAC and is neither the executing nor the calling assembly; a null type
      /// writes a null string, which GetType reads back as null.
      /// </summary>
      public void AddValue(string name, System.Type val) {string result = null; if (val != null) {System.Reflection.AssemblyName an = val.Assembly.GetName(); result = val.FullName + "," + an.Name;     if ((!(val.Assembly.GlobalAssemblyCache)) && (val.Assembly != System.Reflection.Assembly.GetExecutingAssembly()) && (val.Assembly != System.Reflection.Assembly.GetCallingAssembly())) result += "," + an.CodeBase;} this.AddValue(name, result);}
      /// <summary>
      /// Guid.ToString() gives the hyphenated 'D' form, which the Guid(string) constructor in
      /// GetGuid accepts.
      /// </summary>
      public void AddValue(string name, Guid val) {this.AddValue(name, val.ToString());}
      /// <summary>
      /// Writes the enum type as a named entry, then the member text with no name of its own; for a
      /// flags value ToString gives a comma-separated list that Enum.Parse also accepts.
      /// </summary>
      public void AddValue(string name, Enum val) {System.Type type = val.GetType(); this.AddValue(name, type); this.BinWriter.Write(val.ToString());}
      //---------------------------------------------------------------------
      public void SetType(System.Type type) {}// used only for internal BinaryFormatter application
      //---------------------------------------------------------------------
      public int MemberCount {get {return this.MemberCount_;}}
      //-------------------------------------------------
      public string AssemblyName {get {return this.AssemblyName_;} set {this.AssemblyName_ = value;}} // used only for internal BinaryFormatter application
      public string FullTypeName {get {return this.FullTypeName_;} set {this.FullTypeName_ = value;}} // unique type-identification in a Serialization stream
      //-------------------------------------------------
      public override void Dispose() {
        // A second call returns at once.
        if (this.Disposed) return;
        base.Dispose();
        // Clearing and dropping al_Obj releases the references to every object written or read
        // through this instance.
        if (al_Obj != null) {al_Obj.Clear(); al_Obj = null;}
      } //Dispose

      //==========================================================================================
      //For minimal size serialization BinaryWriter is used. http://stackoverflow.com/questions/4468964/c-net-is-using-is-binaryformatter-serialize-smarter-then-xmlserializer
      System.IO.BinaryWriter BinWriter = null;
      System.IO.BinaryReader BinReader = null;
      string FullTypeName_ = string.Empty;
      string AssemblyName_ = string.Empty;
      int    MemberCount_  = 0;

      const  long __          = 636508800000000000L;
      static long Length_ = Math.Max(new TimeSpan(DateTime.Now.Ticks-__).Days, 0);

      /// <summary>
      /// Tags are the enum positions counted from Object = 0 and are stored as Int32, so inserting
      /// or reordering members changes how existing streams are read.
      /// </summary>
      private enum ObjTypeCase {Object, Null, Doublet, Type, Guid, Enum
                               , ArrayInt32, ArrayUInt32,ArraySingle , ArraySByte , ArrayInt64 , ArrayDouble , ArrayBoolean
                               , ArrayDateTime , ArrayUInt16 , ArrayDecimal , ArrayUInt64 , ArrayString , ArrayChar , ArrayInt16
                               , ArrayByte    , ArrayType , ArrayObject}
      //----------------------------------------------------------------
      private static System.Reflection.ConstructorInfo Type_GetCtor(System.Type objType, params System.Type[] Params) {// generic Ctor for list of parameters
        System.Reflection.ConstructorInfo[] ctors = objType.GetConstructors();
        System.Reflection.ParameterInfo[] pi;
        int iPrm;
        for (int iCtor1 = 0; iCtor1 < ctors.Length; iCtor1++) {
          pi = ctors[iCtor1].GetParameters();
          if (pi.Length == Params.Length) {
            for (iPrm = 0; iPrm < pi.Length; iPrm++) {if(pi[iPrm].ParameterType.GUID != Params[iPrm].GUID) {iPrm = -1; break;}}
            if (iPrm >= 0) return ctors[iCtor1];
          }
        }
        return null;
      }
    }
}
