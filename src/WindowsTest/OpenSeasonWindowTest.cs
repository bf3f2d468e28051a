/*
 * Casts the given window to OpenSeasonWindow and calls Init with the season serialized on this
 * test component.
 */
using UnityEngine;

namespace WindowsTest
{
    public class OpenSeasonWindowTest : BaseWindowTest
    {
        [SerializeField] private int _season;
        public override void RunTest(BaseWindow bw)
        {
            OpenSeasonWindow OpenSeasonWindow = bw as OpenSeasonWindow;
            OpenSeasonWindow.Init(_season);
        }
    }
}
