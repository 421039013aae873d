/*
 * Turns an object into readable text for log messages. Null becomes Null, and values with their
 * own ToString are used as is. Sequences are decoded item by item, and other objects are listed as
 * public property name and value pairs. Any exception during decoding falls back to the object's
 * ToString.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using Interfaces.Utils;

namespace SetupRST.Tools
{
    public class ObjectDecoder : IObjectDecoder
    {
        public string DecodeObjData(object obj)
        {
            if(obj == null)
            {
                return "Null";
            }

            try
            {
                if(IsPrimitiveType(obj))
                {
                    return obj.ToString();
                }

                var result = new StringBuilder();
                if(obj is IEnumerable list)
                {
                    foreach(var item in list)
                    {
                        result.Append(GetObjectPropertiesAndValues(item) + " ");
                    }
                    return result.ToString();
                }

                result.Append(GetObjectPropertiesAndValues(obj));
                return result.ToString();
            }
            catch(Exception)
            {
                return obj.ToString();

            }
        }

        private bool IsPrimitiveType(object obj)
        {
            // True when ToString differs from the type name, that is, when the type overrides
            // ToString. int and string count as primitive, while List<T> does not and is
            // enumerated.
            return (obj.GetType().ToString() != obj.ToString());
        }

        private string GetObjectPropertiesAndValues(object obj)
        {
            if(IsPrimitiveType(obj))
            {
                return obj.ToString();
            }

            var result = new StringBuilder();
            var properties = obj.GetType().GetProperties();
            if(properties == null || properties.Length == 0)
            {
                result.Append(obj.ToString());
            }
            else
            {
                foreach(PropertyInfo item in properties)
                {
                    // Example: an object with Id 5 and Name a gives "{Id : 5} {Name : a} ". A null
                    // property value throws here, and DecodeObjData then falls back to ToString.
                    result.Append("{" + item.Name + " : " + item.GetValue(obj).ToString() + "} ");
                }
            }

            return result.ToString();
        }
    }
}
