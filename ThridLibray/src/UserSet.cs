using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// The camera's user sets; the library only creates and disposes it.
    /// </summary>
    class UserSet : IUserSet
    {
        private CLC_Camera m_camera;

        public UserSet(CLC_Camera camera)
        {
            m_camera = camera;
        }

        public virtual void Dispose()
        {
            m_camera = null;
        }
    }
}
