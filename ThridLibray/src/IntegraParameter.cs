/*
 * Wraps one integer camera-parameter node and exposes its maximum, minimum, step and current value
 * as Int64. Each getter follows the same pattern. It seeds a boxed zero, lets the node fill it
 * through a ref argument, then unboxes it with Convert.ToInt64. A missing node or any thrown
 * exception makes the getters return 0 and SetValue return false, so callers cannot tell a real
 * zero from a failure. Dispose releases the node and leaves the wrapper in that missing-node
 * state.
 */
using System;
using Dahua.LConv;

namespace ThridLibray
{
    internal class IntegraParameter : IIntegraParameter, IDisposable
    {
        /// <summary>
        /// Null either when the wrapper was constructed with null or after Dispose; every member
        /// checks it before use.
        /// </summary>
        private CLC_IntNode m_node = null;

        public IntegraParameter(CLC_IntNode node)
        {
            m_node = node;
        }

        #region IIntegraParameter 成员

        public virtual Int64 GetMaximum()
        {
            Int64 result = Convert.ToInt64(0);
            try
            {
                if (m_node == null)
                    return result;
                // The node writes through a ValueType reference, so the boxed Int64 seed gives it
                // a slot to fill. If the node leaves the slot unchanged, the result is 0.
                ValueType boxed = Convert.ToInt64(0);
                m_node.getMaxVal(ref boxed);
                result = Convert.ToInt64(boxed);
                return result;
            }
            catch (Exception e)
            {
                // The exception goes to Catcher and is not rethrown. The result is still 0 here
                // because both the node call and the conversion come before the assignment.
                Catcher.Show(e);
                return result;
            }
        }

        public virtual Int64 GetMinimum()
        {
            Int64 result = Convert.ToInt64(0);
            try
            {
                if (m_node == null)
                    return result;
                ValueType boxed = Convert.ToInt64(0);
                m_node.getMinVal(ref boxed);
                result = Convert.ToInt64(boxed);
                return result;
            }
            catch (Exception e)
            {
                Catcher.Show(e);
                return result;
            }
        }

        public virtual Int64 GetIncrement()
        {
            Int64 result = Convert.ToInt64(0);
            try
            {
                if (m_node == null)
                    return result;
                ValueType boxed = Convert.ToInt64(0);
                m_node.getIncrement(ref boxed);
                result = Convert.ToInt64(boxed);
                return result;
            }
            catch (Exception e)
            {
                Catcher.Show(e);
                return result;
            }
        }

        public virtual Int64 GetValue()
        {
            Int64 result = Convert.ToInt64(0);
            try
            {
                if (m_node == null)
                    return result;
                ValueType boxed = Convert.ToInt64(0);
                m_node.getValue(ref boxed);
                result = Convert.ToInt64(boxed);
                return result;
            }
            catch (Exception e)
            {
                Catcher.Show(e);
                return result;
            }
        }

        /// <summary>
        /// Returns the node's own success flag; false covers both a null node and a thrown
        /// exception.
        /// </summary>
        public virtual bool SetValue(Int64 value)
        {
            try
            {
                if (m_node != null)
                {
                    return m_node.setValue(value);
                }
            }
            catch (Exception e)
            {
                Catcher.Show(e);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Nulling the field makes a second Dispose do nothing; afterwards the getters return 0 and
        /// SetValue returns false.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_node != null)
            {
                m_node.Dispose();
                m_node = null;
            }
        }
    }
}
