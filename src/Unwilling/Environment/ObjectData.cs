using UnityEngine;

namespace Unwilling.Environment
{
    /// <summary>
    /// A mission object of the scene as a mission moves it and records its state: its transform, its name and
    /// the state it rests in when inactive.
    /// </summary>
    public class ObjectData
    {
        public class ObjectName
        {
            public string ObjName;
        }

        public class ObjectAnimation
        {
            public string m_inactiveAnimName;
        }

        public Transform ObjTrans;
        public ObjectName ObjData;
        public ObjectAnimation ObjAnim;
    }
}
