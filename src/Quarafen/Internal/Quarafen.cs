/*
 * Declares the enumerations shared by the Quarafen internals: placement kinds, VAST ad kinds, ad
 * content kinds, debug UI anchors, 3D object alignment and log verbosity.
 */
using System;
using UnityEngine;

namespace Quarafen.Internal
{
    public enum PlacementType
    {
        Object3d,
        Interstitial,
    }

    public enum VastAdType
    {
        None,
        Wrapper,
        InLine
    }

    public enum AdType
    {
        /// <summary>
        /// None is pinned to -1 so that the real kinds keep the explicit values 0 to 2.
        /// </summary>
        None = -1,
        Object3d = 0,
        VideoSpherical = 1,
        VideoFlat = 2
    }

    public enum DebugUIAnchor
    {
        UpperCenter,
        MiddleCenter,
        BottomCenter
    }

    [Serializable]
    public enum Object3dAlignment
    {
        Center,
        Bottom
    }

    public enum Verbosity
    {
        /// <summary>
        /// Levels keep their default ordinals 0 to 5 in this order, so reordering them changes any
        /// stored or compared numeric value.
        /// </summary>
        Exception,
        Error,
        Warn,
        Info,
        Debug,
        Developer
    }
}
