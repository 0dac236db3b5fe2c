/*
 * Shows a win line through the given points for GameConfigs.TIME_SHOW_LINE seconds, then hides it
 * again.
 */
using System.Collections;
using UnityEngine;

namespace ZalbeVex.Games.Pikachu
{
    public class LineWinController : MonoBehaviour
    {
        private LineRenderer lineWin;

        void Start()
        {
            // Start must have run before DrawLine is started, because lineWin is only fetched
            // here.
            lineWin = gameObject.GetComponent<LineRenderer>();
            lineWin.enabled = false;
            lineWin.positionCount = 0;
        }

        /// <summary>
        /// Run this with StartCoroutine; the points are drawn in the order passed.
        /// </summary>
        public IEnumerator DrawLine(params Vector3[] positions)
        {
            lineWin.enabled = true;
            lineWin.positionCount = positions.Length;
            lineWin.SetPositions(positions);
            yield return new WaitForSeconds(GameConfigs.TIME_SHOW_LINE);
            lineWin.enabled = false;
            lineWin.positionCount = 0;
        }
    }
}
