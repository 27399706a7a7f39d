using Net.Json;
using System.CodeDom.Compiler;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// None is 0, the enum's default, so an unset field applies no resolution policy.
    /// </summary>
    public enum ResolutionPolicy
    {
        /// <summary>
        /// 不设置分辨率
        /// </summary>
        None = 0,
        /// <summary>
        /// 自动适应分辨率
        /// </summary>
        ShowAll,
        /// <summary>
        /// 按比例缩小分辨率
        /// </summary>
        NoBorder,
        /// <summary>
        /// 宽度固定
        /// </summary>
        FixedWidth,
        /// <summary>
        /// 高度固定
        /// </summary>
        FixedHeight,
    }
}
