using System;
using System.ComponentModel;
using System.Configuration;
using System.Text;

namespace Daldalio.Adaxes.Web.Configuration
{
   internal class AdaxesTypeNameConverter : ConfigurationConverterBase
   {
      private TypeNameConverter converter;

      public AdaxesTypeNameConverter()
      {
         converter = new TypeNameConverter();
      }

      public override object ConvertFrom(ITypeDescriptorContext ctx, System.Globalization.CultureInfo ci, object data)
      {
         return converter.ConvertFrom(ctx, ci, data);
      }

      /// <summary>
      /// Writes only the simple name of the assembly that contains the type
      /// itself, with no version or key.
      /// </summary>
      public override object ConvertTo(ITypeDescriptorContext ctx, System.Globalization.CultureInfo ci, object value, Type type)
      {
         Type valueAsType = value as Type;

         if (valueAsType != null && type == typeof(string))
         {
            StringBuilder builder = new StringBuilder(valueAsType.FullName);
            builder.Append(", ");
            // Assembly is set for every type, interfaces and System.Object included.
            builder.Append(valueAsType.Assembly.GetName().Name);
            return builder.ToString();
         }

         return converter.ConvertTo(ctx, ci, value, type);
      }
   }
}
