using System;
using System.Reflection;
using Msxl = Microsoft.Office.Interop.Excel;
using System.Globalization;

namespace ExcelExtensions {
    /// <summary>
    /// The class is abstract and has only static members, so it serves only as a holder for these
    /// helpers and is never instantiated.
    /// </summary>
    internal abstract class ExcelUtility {

        #region Invoke

        /// <summary>Dispatches an event or method on a ComClass via Reflection</summary>
        /// <param name="Obj">The ComClass object being called</param>
        /// <param name="ObjType">The Type for the ComClass object</param>
        /// <param name="MethodName">Name of method or event being fired</param>
        /// <param name="SetProp">Whether a property is set rather than read</param>
        /// <param name="CallerParams">An array of the inputs being sent to the object</param>
        /// <returns>The return value of the called method</returns>
        public static TRet Invoke<TRet>(object Obj, Type ObjType, string MethodName, bool SetProp, params object[] CallerParams) where TRet : class {

            //Look up the member by name
            MemberInfo[] MemberArray = ObjType.GetMember(MethodName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
            // NumOfParams stays 0 for a member that takes no arguments. In that case the
            // Missing-filled array is empty and any CallerParams make the copy below throw.
            BindingFlags Behavior; int NumOfParams = 0;

            //If no member found
            if (MemberArray.Length <= 0) {
                // Null also comes back when the member exists but the result cannot be cast to
                // TRet, because the calls below use "as". So a null return does not prove that the
                // name was unknown.
                return null;
            }

            //Determine the type Member Type
            switch (MemberArray[0].MemberType) {
                // Only the first match is checked. If a name matches both a method and a property,
                // the member kind that reflection lists first decides the behaviour.
                case MemberTypes.Method:
                    //Determine method's number of parameters
                    NumOfParams = ObjType.GetMethod(MethodName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public).GetParameters().Length;
                    Behavior = BindingFlags.InvokeMethod;
                    break;
                // The index parameters are the property's arguments, such as a cell address. A
                // plain property has none, so a get call sends an empty argument array.
                case MemberTypes.Property:
                    //Determine Property's number of parameters
                    NumOfParams = ObjType.GetProperty(MethodName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public).GetIndexParameters().Length;
                    //Determine whether Get or Sets property
                    if (SetProp == true) {
                        // SetProp is ignored for methods. A method is always invoked whatever the
                        // flag says.
                        Behavior = BindingFlags.SetProperty;
                    } else { Behavior = BindingFlags.GetProperty; }
                    break;
                default:
                    //Only methods and properties are supported
                    return null;
            }

            //Fill Empty Input Values
            Object[] CallerParametersFilledWithMissing = new Object[NumOfParams];
            // Every slot starts as Missing.Value. For example, with a 3-parameter member called
            // with 1 argument, the array sent is { arg0, Missing, Missing }.
            for (int i = 0; i < NumOfParams; i++) {
                CallerParametersFilledWithMissing[i] = Missing.Value;
            }

            //Calls Method (With Exceptions Being Handled Directly By Dispatch)
            if (Behavior.Equals(BindingFlags.SetProperty)) {
                //Calls SetProperty function
                return Obj.GetType().InvokeMember(MethodName, Behavior | BindingFlags.Instance | BindingFlags.Public, null, Obj, CallerParams, CultureInfo.GetCultureInfo(1033)) as TRet;
            } else {
                if(CallerParams != null) {
                    // Copying over the front of the Missing-filled array means any trailing
                    // argument the caller leaves out is sent as Missing.Value, so COM applies its
                    // own default for it. The copy throws if the caller passes more arguments than
                    // the member declares, because the target array is sized from the declared
                    // parameter count.
                    CallerParams.CopyTo(CallerParametersFilledWithMissing, 0);
                }
                //Calls GetProperty or Method function
                return Obj.GetType().InvokeMember(MethodName, Behavior | BindingFlags.Instance | BindingFlags.Public, null, Obj, CallerParametersFilledWithMissing, CultureInfo.GetCultureInfo(1033)) as TRet;
            }

        }

        // ApplicationInvoke, RangeInvoke, PictureInvoke, _SheetInvoke

        /// <summary>Invoke method for Application.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet ApplicationInvoke<TRet>(object Obj, string MethodName) where TRet : class {
            // Passing null for CallerParams skips the copy, so every declared parameter is sent as
            // Missing.Value.
            return Invoke<TRet>(Obj, typeof(Msxl.ApplicationClass), MethodName, false, null);
        }
        /// <summary>Invoke method for Application.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet ApplicationInvoke<TRet>(object Obj, string MethodName, params object[] Params) where TRet : class {
            // SetProperty is fixed to false here, so this overload can only read properties or
            // call methods.
            return Invoke<TRet>(Obj, typeof(Msxl.ApplicationClass), MethodName, false, Params);
        }
        /// <summary>Invoke method for Application.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="SetProperty">Will cause a call to SetProperty instead of GetProperty. For pure functions static value of false is safe to use.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet ApplicationInvoke<TRet>(object Obj, string MethodName, bool SetProperty, params object[] Params) where TRet : class {
            return Invoke<TRet>(Obj, typeof(Msxl.ApplicationClass), MethodName, SetProperty, Params);
        }

        /// <summary>Invoke method for Range.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet RangeInvoke<TRet>(object Obj, string MethodName) where TRet : class {
            // Members are looked up on the Range interface type, so names must be members of that
            // interface.
            return Invoke<TRet>(Obj, typeof(Msxl.Range), MethodName, false, null);
        }
        /// <summary>Invoke method for Range.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet RangeInvoke<TRet>(object Obj, string MethodName, params object[] Params) where TRet : class {
            // This always reads or calls. Use the overload that takes a bool to assign a property.
            return Invoke<TRet>(Obj, typeof(Msxl.Range), MethodName, false, Params);
        }
        /// <summary>Invoke method for Range.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="SetProperty">Will cause a call to SetProperty instead of GetProperty. For pure functions static value of false is safe to use.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet RangeInvoke<TRet>(object Obj, string MethodName, bool SetProperty, params object[] Params) where TRet : class {
            return Invoke<TRet>(Obj, typeof(Msxl.Range), MethodName, SetProperty, Params);
        }

        /// <summary>Invoke method for Picture.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet PictureInvoke<TRet>(object Obj, string MethodName) where TRet : class {
            return Invoke<TRet>(Obj, typeof(Msxl.Picture), MethodName, false, null);
        }
        /// <summary>Invoke method for Picture.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet PictureInvoke<TRet>(object Obj, string MethodName, params object[] Params) where TRet : class {
            // This always reads or calls. Use the overload that takes a bool to assign a property.
            return Invoke<TRet>(Obj, typeof(Msxl.Picture), MethodName, false, Params);
        }
        /// <summary>Invoke method for Picture.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="SetProperty">Will cause a call to SetProperty instead of GetProperty. For pure functions static value of false is safe to use.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet PictureInvoke<TRet>(object Obj, string MethodName, bool SetProperty, params object[] Params) where TRet : class {
            return Invoke<TRet>(Obj, typeof(Msxl.Picture), MethodName, SetProperty, Params);
        }

        /// <summary>Invoke method for _Worksheet.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet _SheetInvoke<TRet>(object Obj, string MethodName) where TRet : class {
            // The lookup uses the _Worksheet interface rather than the Worksheet coclass, because
            // the members are declared on the interface.
            return Invoke<TRet>(Obj, typeof(Msxl._Worksheet), MethodName, false, null);
        }
        /// <summary>Invoke method for _Worksheet.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet _SheetInvoke<TRet>(object Obj, string MethodName, params object[] Params) where TRet : class {
            // This always reads or calls. Use the overload that takes a bool to assign a property.
            return Invoke<TRet>(Obj, typeof(Msxl._Worksheet), MethodName, false, Params);
        }
        /// <summary>Invoke method for _Worksheet.</summary>
        /// <param name="Obj">The ComClass object being called.</param>
        /// <param name="MethodName">Name of the method or event being called.</param>
        /// <param name="SetProperty">Will cause a call to SetProperty instead of GetProperty. For pure functions static value of false is safe to use.</param>
        /// <param name="Params">The inputs paramaters.</param>
        /// <returns>Return value of the called method.</returns>
        public static TRet _SheetInvoke<TRet>(object Obj, string MethodName, bool SetProperty, params object[] Params) where TRet : class {
            return Invoke<TRet>(Obj, typeof(Msxl._Worksheet), MethodName, SetProperty, Params);
        }

        #endregion
    }

}
