/*
 * Resolves camera parameters by name into typed node objects. One underlying gateway is built from
 * the camera, and MagicNode picks which lookup to run from the marker type T. It returns the node
 * as object for the caller to cast. Matching on T is exact, so a type that derives from or
 * implements a marker falls through to null. Dispose releases the gateway, and lookups must not
 * follow it.
 */
using System;
using Dahua.LConv;

namespace ThridLibray
{
    internal class ParameterGateway : IDisposable
    {
        private CLC_ParameterGateway _Gateway;

        public ParameterGateway(CLC_Camera camera)
        {
            _Gateway = new CLC_ParameterGateway(camera);
        }

        /// <summary>
        /// For example, MagicNode&lt;IIntegerName&gt;(name) returns a CLC_IntNode that
        /// IntegraParameter can wrap. Any T outside the six markers returns null without a lookup.
        /// </summary>
        public object MagicNode<T>(string name)
        {
            if (typeof(T) == typeof(IBooleanName))
            {
                return BoolGateway(name);
            }
            else if (typeof(T) == typeof(IIntegerName))
            {
                return IntegerGateway(name);
            }
            else if (typeof(T) == typeof(IFloatName))
            {
                return DoubleGateway(name);
            }
            else if (typeof(T) == typeof(IEnumName))
            {
                return EnumeratorGateway(name);
            }
            else if (typeof(T) == typeof(IStringName))
            {
                return StringGateway(name);
            }
            else if (typeof(T) == typeof(ICommandName))
            {
                return CommandGateway(name);
            }
            return null;
        }

        private CLC_BoolNode BoolGateway(string name)
        {
            return _Gateway.BooleanParamter(name);
        }

        private CLC_IntNode IntegerGateway(string name)
        {
            return _Gateway.IntegerParameter(name);
        }

        private CLC_DoubleNode DoubleGateway(string name)
        {
            return _Gateway.DoubleParameter(name);
        }

        private CLC_EnumNode EnumeratorGateway(string name)
        {
            return _Gateway.EnumeratorParameter(name);
        }

        private CLC_StringNode StringGateway(string name)
        {
            return _Gateway.StringParameter(name);
        }

        private CLC_CmdNode CommandGateway(string name)
        {
            return _Gateway.CommandParameter(name);
        }

        public void Dispose()
        {
            // Nulling the field makes a repeated Dispose do nothing.
            if (_Gateway != null)
            {
                _Gateway.Dispose();
                _Gateway = null;
            }
        }
    }
}
