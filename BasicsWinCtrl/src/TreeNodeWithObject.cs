/*
 * A tree node that carries a typed object, with node text taken by default from the object's type.
 */
using System;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
	public class TreeNodeWithObject<T>:TreeNode
	{
		public T Object;
        public TreeNodeWithObject() : base() { }
        /// <summary>
        /// GetType reads the runtime type, so a null Object throws here.
        /// </summary>
        public TreeNodeWithObject(T Object) : this(Object.GetType().DisplayName(), Object) { }
        public TreeNodeWithObject(T Object, int ImageIndex) : this(Object.GetType().DisplayName(), Object, ImageIndex) { }
        public TreeNodeWithObject(string Text, T Object) : this(Text, Object, -1) { }
        /// <summary>
        /// Every constructor chains to this one. The single index serves as both normal and
        /// selected image, and the text-only overload passes -1.
        /// </summary>
        public TreeNodeWithObject(string Text, T Object, int ImageIndex) : base(Text, ImageIndex, ImageIndex)
		{
			this.Object = Object;
		}
	}
}
