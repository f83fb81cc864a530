/*
 * Attaches one serializable delay_load data container to a GameObject so Unity saves it with the
 * scene or prefab.
 */
using UnityEngine;

namespace delay_load {
    public class DataBehaviour : MonoBehaviour {
        public DataContainer data;
    }
}
