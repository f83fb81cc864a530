/*
 * Lets an object append any further resources it holds to a list supplied by the caller.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine
{
    public interface IExtraResourceOwner
    {
        void CollectExtraResources(List<object> list);
    }
}
