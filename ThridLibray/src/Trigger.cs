/*
 * Implements ITrigger over the ParameterCollection it is given. Each call looks its parameter up
 * again and disposes it before returning. IsOpen is true only when TriggerMode reads exactly "On",
 * so an empty read counts as off.
 */
namespace ThridLibray
{
    /// <summary>
    /// Reads the trigger mode and fires the software trigger through the device's parameters.
    /// </summary>
    class Trigger : ITrigger
    {
        private ParameterCollection m_params;

        public Trigger(ParameterCollection paramCollection)
        {
            m_params = paramCollection;
        }

        public virtual bool IsOpen
        {
            get
            {
                using (IEnumParameter mode = m_params[ParametrizeNameSet.TriggerMode])
                {
                    return mode.GetValue() == "On";
                }
            }
        }

        public virtual bool ExecuteSoftwareTrigger()
        {
            using (ICommandParameter command = m_params[ParametrizeNameSet.TriggerSoftware])
            {
                return command.Execute();
            }
        }
    }
}
