using System;

namespace Qualevex.BTIF
{
    // base of every component that the back-end server publishes; derived from MarshalByRefObject so that it can be passed to the server
    public abstract class ComponentIF : MarshalByRefObject
    {
    }
}
