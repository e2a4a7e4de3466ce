/*
 * Holds the name, tool tip and icon of an object shown in the user interface. Each setter ignores
 * an unchanged value; otherwise it stores the value, raises its own change event, then sets
 * DataChanged to true. That raises DataChangedChanged only when the flag flips, and DataModified
 * on every assignment of true. Serialization stores only the name and tool tip, not the icon or
 * the flag. The generic subclass adds a Data value that marks the item changed on every
 * assignment.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An object shown to the user with a name, a tool tip and an icon; it reports changes of its data.
    /// </summary>
    public class UserInterfaceItem : ObjectBase, IUserInterfaceItem, IRecurSerializable, IChangeable, IModifiable
    {
        /// <summary>Number of icons disposed because another icon was assigned.</summary>
        public static int IconDisposedAssignment { get; private set; }

        public UserInterfaceItem() : base()
        {
        }

        public UserInterfaceItem(UserInterfaceItem From) : base(From)
        {
            Name_ = From.Name_;
            ToolTipText_ = From.ToolTipText_;
            // The icon is cloned because the Icon setter disposes a replaced icon, so a shared
            // instance could be disposed under the other item.
            Icon_ = From.Icon_ == null ? null : (Icon)From.Icon_.Clone();
        }

        string Name_ = null;
        /// <summary>The name; <see cref="NameDefault"/> while none is assigned.</summary>
        public virtual string Name
        {
            // Reading never gives null unless NameDefault does; with no name assigned, a plain
            // UserInterfaceItem reports "UserInterfaceItem".
            get { return Name_ ?? NameDefault; }
            set
            {
                if (Name_ == value) return;
                Name_ = value;
                NameChanged?.Invoke(this, EventArgs.Empty);
                DataChanged = true;
            }
        }
        public event EventHandler NameChanged;

        public virtual string NameDefault { get { return GetType().Name; } }

        string ToolTipText_ = null;
        public virtual string ToolTipText
        {
            get { return ToolTipText_; }
            set
            {
                if (ToolTipText_ == value) return;
                ToolTipText_ = value;
                ToolTipTextChanged?.Invoke(this, EventArgs.Empty);
                DataChanged = true;
            }
        }
        public event EventHandler ToolTipTextChanged;

        Icon Icon_ = null;
        /// <summary>The icon; a replaced icon is disposed.</summary>
        public virtual Icon Icon
        {
            get { return Icon_; }
            set
            {
                // Without this reference check, assigning the current icon again would dispose the
                // very icon that is being kept.
                if (ReferenceEquals(Icon_, value)) return;
                if (Icon_ != null)
                {
                    Icon_.Dispose();
                    // Counts only icons disposed on replacement, across all instances, since the
                    // counter is static.
                    IconDisposedAssignment++;
                }
                Icon_ = value;
                IconChanged?.Invoke(this, EventArgs.Empty);
                DataChanged = true;
            }
        }
        public event EventHandler IconChanged;

        bool DataChanged_ = false;
        /// <summary>Setting it to true raises <see cref="DataModified"/>.</summary>
        public virtual bool DataChanged
        {
            get { return DataChanged_; }
            set
            {
                // Setting true twice raises DataModified both times but DataChangedChanged only
                // the first time; setting false raises no DataModified.
                bool changed = DataChanged_ != value;
                DataChanged_ = value;
                if (changed) DataChangedChanged?.Invoke(this, EventArgs.Empty);
                if (value) DataModified?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler DataChangedChanged;
        public event EventHandler DataModified;

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // With prefix "Item" the keys are "Item_1" for the name and "Item_2" for the tool tip,
            // and SetObjectData must read the same keys.
            info.AddValue(prefix + 1.ToString(), Name_);
            info.AddValue(prefix + 2.ToString(), ToolTipText_);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Fields are assigned directly, so loading raises no change events and leaves
            // DataChanged as it was.
            Name_ = info.GetString(prefix + 1.ToString());
            ToolTipText_ = info.GetString(prefix + 2.ToString());
        }

        public override string ToString() { return Name; }
    }

    /// <summary>
    /// A <see cref="UserInterfaceItem"/> that carries data of type T.
    /// </summary>
    public class UserInterfaceItem<T> : UserInterfaceItem
    {
        public UserInterfaceItem() : base()
        {
        }

        T Data_;
        public T Data
        {
            get { return Data_; }
            set
            {
                // No equality check here, so even assigning the same value marks the item as
                // changed.
                Data_ = value;
                DataChanged = true;
            }
        }
    }
}
