/*
 * Exposes one object to COM so that script in a hosted web page can call its methods by name. Each
 * call takes the first public method on the wrapped element, inherited ones included, whose name
 * matches ignoring case, and passes no argument or one string argument.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.Serialization.Json;

namespace bramerio
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public class ObjectForScriptingHelper
    {
        private object element;
        public ObjectForScriptingHelper(object element)
        {
            this.element = element;
        }

        public void InvokeFromJavascript(string method, string parameter)
        {
            MethodInfo getMethodInfo = element.GetType().GetMethods().FirstOrDefault(x => String.Equals(method, x.Name, StringComparison.OrdinalIgnoreCase));
            // An unknown name is ignored silently. A method whose parameter count differs from the
            // call throws from Invoke.
            if (getMethodInfo == null) return;
            if (parameter == null)
            {
                getMethodInfo.Invoke(element, new object[] { });
                return;
            }
            getMethodInfo.Invoke(element, new object[] { parameter });
        }


        public string InvokeFromJavascriptWithReturn(string method, string parameter)
        {
            MethodInfo getMethodInfo = element.GetType().GetMethods().FirstOrDefault(x => String.Equals(method, x.Name, StringComparison.OrdinalIgnoreCase));
            if (getMethodInfo == null) return null;
            if (parameter == null)
            {
                // A void method yields null, which casts cleanly; any other non-string return
                // value throws InvalidCastException.
                return (string)getMethodInfo.Invoke(element, new object[] { });
            }
            return (string)getMethodInfo.Invoke(element, new object[] { parameter });
        }

    }

}
