/*
 * An immutable pair of a global atom's numeric ID and name, set in the constructor and returned by
 * IGlobalAtomApi.
 */
using System;

namespace Interfaces.Core.SystemApi
{
    public class GlobalAtom
    {
        public GlobalAtom(ushort atomId, string name)
        {
            this.Id = atomId;
            this.Name = name;
        }
        public UInt16 Id { get; }
        public string Name { get; }
    }
}
