/*
 * Pairs fixed display text with one or two attached values plus a free Tag, so ToString shows the
 * text while the values travel with it.
 */
using System;
	
namespace Basics
{
	public class StringWithObject : StringWithObject<object>, ICloneable
	{
		public StringWithObject(string Text, object Object) : base(Text, Object) { }
		/// <summary>
		/// Overridden so a clone stays the non-generic type; the values and Tag are copied by
		/// reference, not deep-copied.
		/// </summary>
		public override object Clone() { return new StringWithObject(ToString(), Object) { Tag = Tag }; }
	}																																							 
}

namespace Basics
{
	public class StringWithObject<T> : ICloneable
	{
		private string Text;
		public T Object;

		public StringWithObject(string Text, T Object)
		{
			this.Text = Text;
			this.Object = Object;
		}
		/// <summary>
		/// The converter runs once here, so later changes to Object do not change the text that
		/// ToString returns.
		/// </summary>
		public StringWithObject(ToStringConverter<T> ToStringConverter, T Object) : this(ToStringConverter(Object), Object) { }
		public override string ToString() { return Text; }
		public object Tag { get; set; }
		public virtual object Clone() { return new StringWithObject<T>(Text, Object) { Tag = Tag }; }
	}
}

namespace Basics
{
	public class StringWithObject<T1, T2> : ICloneable
	{
		private string Text;
		public T1 Object1;
		public T2 Object2;

		public StringWithObject(string Text, T1 Object1, T2 Object2)
		{
			this.Text = Text;
			this.Object1 = Object1;
			this.Object2 = Object2;
		}
		/// <summary>
		/// Likewise, the text is computed once from both values at construction.
		/// </summary>
		public StringWithObject(Func<T1, T2, string> ToStringConverter, T1 Object1, T2 Object2) : this(ToStringConverter(Object1, Object2), Object1, Object2) { }
		public override string ToString() { return Text; }

		public object Tag { get; set; }
		public virtual object Clone() { return new StringWithObject<T1, T2>(Text, Object1, Object2) { Tag = Tag }; }
	}
}
