/*
 * Maps PrinterTypes values to and from text names. Enum members that begin with an underscore
 * stand for names starting with a digit, so ToUnmString drops the underscore on output, while
 * Parse and PrinterTypeInDictionary add it back for the single input "200mc" before the
 * case-sensitive Enum.IsDefined and Enum.Parse calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telnedex
{
    public static class PrinterTypesExtensions
    {
        public static string ToUnmString(this PrinterTypes type)
        {
            // ToString may give an alias such as Connex; the member declared first is the name.
            var s = typeof(PrinterTypes).GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(f => f.MetadataToken).First(f => type.Equals(f.GetValue(null))).Name;
            // Example: a member named _200mc comes back as 200mc; names without a leading
            // underscore come back unchanged.
            if (s[0] == '_')
            {
                s = s.Substring(1,s.Length-1);
            }

            return s;
        }


        public static PrinterTypes Parse(this string printerType)
        {
            // Returned as is when the string names no member, so unknown input yields hana instead
            // of an exception.
            PrinterTypes pType = PrinterTypes.hana;

            if (printerType == "200mc")
            {
                printerType = "_200mc";
            }
            if (System.Enum.IsDefined(typeof(PrinterTypes), printerType) == true)
            {
                pType = (PrinterTypes)Enum.Parse(typeof(PrinterTypes), printerType);
            }
            
            return pType;
        }

        public static bool PrinterTypeInDictionary(this string printerType, IDictionary<PrinterTypes, string> dictionary)
        {
            if (printerType == "200mc")
            {
                printerType = "_200mc";
            }
            bool inDictionary = false;

            // An undefined name gives false without touching the dictionary, since Enum.Parse
            // would throw on it.
            if (System.Enum.IsDefined(typeof(PrinterTypes), printerType) != false)
            {
                inDictionary = dictionary.ContainsKey((PrinterTypes)Enum.Parse(typeof(PrinterTypes), printerType));
            }

            return inDictionary;
        }
    }
}
