using System;
using System.ComponentModel;
using System.Reflection;

namespace ObroLor.Backoffice.Core.Extension
{
    public static class EnumExtension
    {
        /// <summary>
        /// Returns the [Description] of an enum value; a value with no member, or a member with no
        /// description, gives its plain text (the number, for a value with no member).
        /// </summary>
        public static string GetDescription(this Enum valor)
        {
            FieldInfo campo = valor.GetType().GetField(valor.ToString());
            DescriptionAttribute descricao = campo == null ? null : campo.GetCustomAttribute<DescriptionAttribute>();
            return descricao == null ? valor.ToString() : descricao.Description;
        }
    }
}
