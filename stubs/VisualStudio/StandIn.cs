// Stand-in for Visual Studio's automation objects: a transparent proxy of any EnvDTE interface
// that answers each call with the like-named public member of a behaviour object, and otherwise
// keeps what is set on its properties and gives it back. Visual Studio itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio.StandIn
{
    public sealed class StandIn : RealProxy
    {
        private readonly object behaviour;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        private StandIn(Type type, object behaviour) : base(type)
        {
            this.behaviour = behaviour;
        }

        /// <summary>An object of interface T whose calls go to behaviour's members of the same name.</summary>
        public static T Create<T>(object behaviour)
        {
            return (T)new StandIn(typeof(T), behaviour).GetTransparentProxy();
        }

        /// <summary>The behaviour object behind a proxy that Create made.</summary>
        public static object BehaviourOf(object proxy)
        {
            return ((StandIn)RemotingServices.GetRealProxy(proxy)).behaviour;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            string name = call.MethodName;
            object[] args = call.Args;
            MethodInfo own = behaviour == null ? null : behaviour.GetType().GetMethod(name);
            object result = null;
            try
            {
                if (own != null)
                    result = own.Invoke(behaviour, args);
                else if (name.StartsWith("set_"))
                    properties[name.Substring(4)] = args[args.Length - 1];
                else if (name.StartsWith("get_"))
                    properties.TryGetValue(name.Substring(4), out result);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
            Type returns = ((MethodInfo)call.MethodBase).ReturnType;
            if (result == null && returns.IsValueType && returns != typeof(void))
                result = Activator.CreateInstance(returns);
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
