/*
 * Adapts one SDK enumeration node to IEnumParameter and turns every failure into a neutral result:
 * an empty string, false or an empty list, after Catcher.Show has reported the exception. The
 * instance owns the node. Dispose releases it once and clears the field, and every later call then
 * takes the same neutral path as a null node.
 */
using System;
using System.Collections.Generic;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// Wraps one SDK enumeration node: its current entry, setting one, and the entries it offers.
    /// </summary>
    class EnumParameter : IEnumParameter, IDisposable
    {
        CLC_EnumNode m_node;
        public EnumParameter(CLC_EnumNode node)
        {
            m_node = node;
        }

        public virtual string GetValue()
        {
            string value = String.Empty;
            try
            {
                if (m_node == null)
                {
                    return value;
                }
                // getValue fills value through its out argument. Should it throw, the catch
                // reports the error and value is still returned.
                m_node.getValue(out value);
                return value;
            }
            catch (Exception exception)
            {
                Catcher.Show(exception);
            }
            return value;
        }

        public virtual bool SetValue(string value)
        {
            try
            {
                if (m_node != null)
                {
                    return m_node.setValue(value);
                }
            }
            catch (Exception exception)
            {
                Catcher.Show(exception);
            }
            return false;
        }

        public virtual List<IStringItem> GetEnumEntrys()
        {
            List<IStringItem> items = new List<IStringItem>();
            try
            {
                List<string> entries = new List<string>();
                // The list is filled only when getEntries reports success, so a false result gives
                // an empty list even if some entries were written into it. Each entry becomes its
                // own StringItem, in the order the node gave.
                if (m_node != null && m_node.getEntries(ref entries))
                {
                    foreach (string entry in entries)
                    {
                        StringItem item = new StringItem();
                        item.Item = entry;
                        items.Add(item);
                    }
                }
            }
            catch (Exception exception)
            {
                Catcher.Show(exception);
            }
            return items;
        }

        public virtual void Dispose()
        {
            if (m_node != null)
            {
                m_node.Dispose();
                // Nulling the field makes a second Dispose do nothing instead of disposing the
                // node twice.
                m_node = null;
            }
        }
    }
}
