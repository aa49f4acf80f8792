// Stands in for Visual Studio's automation objects: a plain object that serves the EnvDTE,
// EnvDTE80 and CommandBars interfaces named at its creation. A call through any of them goes, by
// member name, to the object's own method of that name, or else to a value set under the
// property's name; other members are not served.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ObroVik.Installer.VSHost
{
    public class Served
    {
        private readonly Type[] _types;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Served(params Type[] types)
        {
            _types = types;
        }

        public Served Set(string name, object value)
        {
            _values[name] = value;
            return this;
        }

        public object Get(string name)
        {
            object value;
            _values.TryGetValue(name, out value);
            return value;
        }

        public object Wrap()
        {
            return new Dispatch(this).GetTransparentProxy();
        }

        public override string ToString()
        {
            return Convert.ToString(Get("Name"));
        }

        private class Dispatch : RealProxy, IRemotingTypeInfo
        {
            private readonly Served _target;

            public Dispatch(Served target)
                : base(target._types[0])
            {
                _target = target;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return Array.Exists(_target._types, t => fromType.IsAssignableFrom(t));
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                for (int i = 0; i < args.Length; i++)
                {
                    Dispatch arg = args[i] != null && RemotingServices.IsTransparentProxy(args[i]) ? RemotingServices.GetRealProxy(args[i]) as Dispatch : null;
                    if (arg != null)
                        args[i] = arg._target;
                }
                object result = null;
                try
                {
                    // A property setter finds no method of its name and is no get_ call, so
                    // setting an automation property through a proxy throws
                    // NotImplementedException, where Visual Studio stores writable properties.
                    MethodInfo method = Array.Find(_target.GetType().GetMethods(),
                        m => m.Name == call.MethodName && m.GetParameters().Length == args.Length);
                    if (method != null)
                        result = method.Invoke(_target, args);
                    else if (!call.MethodName.StartsWith("get_") || !_target._values.TryGetValue(call.MethodName.Substring(4), out result))
                        throw new NotImplementedException(call.MethodName);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
                if (result is Served)
                    result = ((Served)result).Wrap();
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }

    /// <summary>
    /// Enumerating a wrapped collection with foreach throws NotImplementedException, since Items
    /// has no GetEnumerator, while the automation collections enumerate their items.
    /// </summary>
    public class Items : Served
    {
        public readonly List<Served> List = new List<Served>();

        public Items(params Type[] types)
            : base(types)
        {
        }

        public int Count
        {
            get { return List.Count; }
        }

        // 1-based like the automation collections, or by name.
        public Served Item(object index)
        {
            Served item = index is int ? List[(int)index - 1] : List.Find(i => Equals(i.Get("Name"), index));
            if (item == null)
                throw new ArgumentException("No item " + index);
            return item;
        }
    }
}
