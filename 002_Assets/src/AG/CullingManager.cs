// The makers' distance culling: hides the given objects while they are beyond cullDistance of the main camera.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AG.Lib.Runtime
{
    public class CullingManager : AGSingletonMonoBehaviour<CullingManager>
    {
        public float cullDistance = 40f;
        List<GameObject> allCulled = new List<GameObject>();

        /// <summary>
        /// A coroutine: each call adds _gos to the shared list and starts a loop that runs once a
        /// frame until this component is destroyed, so a second call adds a second loop over the
        /// same list.
        /// </summary>
        public IEnumerator RunCulling(IList<GameObject> _gos)
        {
            allCulled.AddRange(_gos);
            while (this)
            {
                Camera cam = Camera.main;
                // With no main camera the frame is skipped and every object keeps its last state.
                if (cam)
                {
                    foreach (GameObject g in allCulled)
                    {
                        if (g)
                        {
                            // The test is inclusive: at the default 40, an object 40 away stays
                            // active and one 40.5 away is hidden.
                            g.SetActive(Vector3.Distance(g.transform.position, cam.transform.position) <= cullDistance);
                        }
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Reactivates every object still alive, so none stays hidden once culling stops.
        /// </summary>
        void OnDestroy()
        {
            foreach (GameObject g in allCulled)
            {
                if (g)
                {
                    g.SetActive(true);
                }
            }
        }
    }
}
