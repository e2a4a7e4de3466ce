/*
 * Attribute that carries one public text string, which is empty when the parameterless constructor
 * is used.
 */
using System;

using Basics;

namespace BasicsWinCtrl
{
   public class DescriptionPanelAttribute : Attribute
   {
      public string         Text;

      public DescriptionPanelAttribute(string Text)
      {
         this.Text = Text;
      }
      public DescriptionPanelAttribute()
      {
         Text  =  string.Empty;
      }

   }
}
