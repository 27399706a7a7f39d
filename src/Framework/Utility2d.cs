/*
 * Static helpers for 2D screen fitting and for converting between pixels and world units. Init
 * computes the camera size for App.Instance.resolutionPolicy, and only that call fills
 * adaptedScreenSize. Until it runs, AdaptedScreenSize, its half sizes and the screen scales all
 * read zero. Pixels convert to units by dividing by PixelsPerUnit, with Transform extension
 * methods that take and return pixel positions. Direction4 values index three parallel arrays of
 * vectors, rotations and names.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Framework
{
    /// <summary>
    /// 二维辅助类
    /// </summary>
    public static class Utility2d
    {
        /// <summary>
        /// Down to Left are 0 to 3 and index the Direction4 arrays; None, at -1, is outside those
        /// arrays.
        /// </summary>
        public enum Direction4
        {
            None = -1,
            Down = 0,
            Right,
            Up,
            Left
        }
        public static void Init()
        {
            // The returned size is discarded; the call is made for its side effect of filling
            // adaptedScreenSize.
            CalcCameraOrthoSize(App.Instance.resolutionPolicy);
        }
        /// <summary>
        /// 获取设计分辨率的半宽度，单位为像素
        /// </summary>
        public static float DesignScreenHalfWidth
        {
            get
            {
                return App.Instance.designSize.x / 2f;
            }
        }
        /// <summary>
        /// 获取设计分辨率的半高度，单位为像素
        /// </summary>
        public static float DesignScreenHalfHeight
        {
            get
            {
                return App.Instance.designSize.y / 2f;
            }
        }
        /// <summary>
        /// Holds zero until CalcCameraOrthoSize has run while App.Instance exists; it is measured
        /// in design pixels.
        /// </summary>
        static Vector2 adaptedScreenSize = Vector2.zero;
        /// <summary>
        /// 获取适配后的屏幕尺寸，单位为像素
        /// </summary>
        public static Vector2 AdaptedScreenSize
        {
            get
            {
                return adaptedScreenSize;
            }
        }
        /// <summary>
        /// 获取适配后的屏幕半尺寸，单位为像素
        /// </summary>
        public static float AdaptedScreenHalfWidth
        {
            get
            {
                return Utility2d.adaptedScreenSize.x / 2f;
            }
        }
        /// <summary>
        /// 获取适配后的屏幕半尺寸，单位为像素
        /// </summary>
        public static float AdaptedScreenHalfHeight
        {
            get
            {
                return Utility2d.adaptedScreenSize.y / 2f;
            }
        }
        /// <summary>
        /// 获取屏幕宽高比
        /// </summary>
        public static float AspectRatio
        {
            get
            {
                return (float)Screen.width / (float)Screen.height;
            }
        }
        /// <summary>
        /// X轴屏幕缩放比例
        /// </summary>
        public static float ScreenScaleX
        {
            get
            {
                // Example: an adapted width of 720 on a screen 1080 pixels wide gives about 0.667
                // design pixels per screen pixel.
                return Utility2d.adaptedScreenSize.x / Screen.width;
            }
        }
        /// <summary>
        /// Y轴屏幕缩放比例
        /// </summary>
        public static float ScreenScaleY
        {
            get
            {
                return Utility2d.adaptedScreenSize.y / Screen.height;
            }
        }
        /// <summary>
        /// 英寸和像素的转换
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static float I2P(float i)
        {
            // Example: 0.5 inch at 320 dpi is 160 pixels. Unity reports a dpi of 0 when it is
            // unknown, so this returns 0 and P2I gives infinity.
            return i * Screen.dpi;
        }
        /// <summary>
        /// 像素和英寸的转换
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static float P2I(float p)
        {
            return p / Screen.dpi;
        }
        /// <summary>
        /// 根据当前的分辨率适配模式，判断当前分辨率是否小于设计分辨率
        /// 如果是返回true，否则返回false
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static bool IsScreenSmallerThanDesign(ResolutionPolicy p)
        {
            bool r = false;
            if (App.Instance)
            {
                Vector2 s = App.Instance.designSize;
                switch (p)
                {
                    // ShowAll and NoBorder return false, as does a missing App.Instance; only the
                    // two fixed policies compare aspect ratios.
                    case ResolutionPolicy.ShowAll:
                        break;
                    case ResolutionPolicy.NoBorder:
                        break;
                    case ResolutionPolicy.FixedWidth:
                        // Example: design 720 x 1280 (0.5625) on a 1536 x 2048 screen (0.75) gives
                        // true, since keeping width 720 leaves only 960 of the 1280 design pixels
                        // in height.
                        r = s.x / s.y < Utility2d.AspectRatio;
                        break;
                    case ResolutionPolicy.FixedHeight:
                        r = s.x / s.y > Utility2d.AspectRatio;
                        break;
                }
            }

            return r;
        }

        /// <summary>
        /// 根据当前的分辨率适配模式，计算摄像机正投影的大小
        /// </summary>
        /// <param name="p">分辨率适配策略</param>
        /// <returns></returns>
        public static float CalcCameraOrthoSize(ResolutionPolicy p)
        {
            float camSize = 1;
            // Without App.Instance it returns 0 and leaves adaptedScreenSize unchanged.
            if (!App.Instance)
                return 0;
            Vector2 ds = App.Instance.designSize;
            switch (p)
            {
                /// 完整展示设计中需要看到的区域，但可能会露出底色
                case ResolutionPolicy.ShowAll:
                    {
                        float scaleX = Screen.width / ds.x;
                        float scaleY = Screen.height / ds.y;
                        float fitHeight = 0;
                        // The axis with the smaller scale is fitted so that the whole design
                        // shows. Example: design 720 x 1280 on a 1080 x 2340 screen gives scaleX
                        // 1.5 and scaleY about 1.83, so fitHeight is 720 / 0.4615 = 1560.
                        if (scaleY <= scaleX)
                        {
                            fitHeight = ds.y;
                        }
                        else
                        {
                            fitHeight = ds.x / Utility2d.AspectRatio;
                        }
                        // The orthographic size is half the visible height in world units, hence
                        // the division by PixelsPerUnit and by 2: 1560 gives 7.8.
                        camSize = fitHeight / PixelsPerUnit / 2;
                        adaptedScreenSize.Set(fitHeight * Utility2d.AspectRatio, fitHeight);
                        break;
                    }
                /// 不露底色，展示全屏幕，但可能只能看到部分设计中需要看到的区域
                case ResolutionPolicy.NoBorder:
                    {
                        float scaleX = Screen.width / ds.x;
                        float scaleY = Screen.height / ds.y;
                        float fitHeight = 0;
                        // NoBorder fits the other axis. In the same case fitHeight stays 1280, so
                        // the visible width is about 1280 * 0.4615 = 591 of the 720 design pixels.
                        if (scaleY >= scaleX)
                        {
                            fitHeight = ds.y;
                        }
                        else
                        {
                            fitHeight = ds.x / Utility2d.AspectRatio;
                        }
                        camSize = fitHeight / PixelsPerUnit / 2;
                        adaptedScreenSize.Set(fitHeight * Utility2d.AspectRatio, fitHeight);
                        break;
                    }
                /// 裁剪超出实际范围，以便完整显示宽度，如果指定的宽高比和屏幕实际宽高比不同，裁剪部分的高度
                case ResolutionPolicy.FixedWidth:
                    {
                        // The full design width is always shown, and the height follows the screen
                        // shape: 720 / 0.75 = 960 on a 3:4 screen.
                        float fitHeight = ds.x / Utility2d.AspectRatio;
                        camSize = fitHeight / PixelsPerUnit / 2;
                        adaptedScreenSize.Set(ds.x, ds.x / Utility2d.AspectRatio);
                        break;
                    }
                /// 裁剪超出实际范围，以便完整显示高度，如果指定的宽高比和屏幕实际宽高比不同，裁剪部分的宽度
                case ResolutionPolicy.FixedHeight:
                    {
                        // Here camSize depends only on the design height: 1280 gives 6.4. The
                        // width follows the aspect ratio.
                        camSize = ds.y / PixelsPerUnit / 2;
                        adaptedScreenSize.Set(ds.y * Utility2d.AspectRatio, ds.y);
                        break;
                    }
            }
            return camSize;
        }

        /// <summary>
        /// 一个单位的像素数
        /// </summary>
        public static float PixelsPerUnit = 100;
        /// <summary>
        /// 像素转换为单位
        /// </summary>
        /// <param name="pixel"></param>
        /// <returns></returns>
        public static float P2U(float pixel)
        {
            return pixel / PixelsPerUnit;
        }
        /// <summary>
        /// 单位转换为像素
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static float U2P(float unit)
        {
            return unit * PixelsPerUnit;
        }
        /// <summary>
        /// 像素转换为单位
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector3 P2UVec3(Vector3 v)
        {
            // z passes through unchanged, so depth stays in world units in both directions.
            return new Vector3(v.x / PixelsPerUnit, v.y / PixelsPerUnit, v.z);
        }
        /// <summary>
        /// 单位转换为像素
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector3 U2PVec3(Vector3 v)
        {
            return new Vector3(v.x * PixelsPerUnit, v.y * PixelsPerUnit, v.z);
        }
        /// <summary>
        /// 获取变换的坐标，以像素为单位，等于U2PVec3(t.position)
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Vector3 GetPosition(this Transform t)
        {
            // Example: a world position of (1.5, -2, 3) reads as (150, -200, 3) with 100 pixels
            // per unit.
            return U2PVec3(t.position);
        }
        /// <summary>
        /// 获取变换的局部坐标，以像素为单位，等于U2PVec3(t.localPosition)
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Vector3 GetLocalPosition(this Transform t)
        {
            return U2PVec3(t.localPosition);
        }
        /// <summary>
        /// 设置变换的坐标，以像素为单位
        /// </summary>
        /// <param name="t"></param>
        /// <param name="posInPixel"></param>
        public static void SetPosition(this Transform t, Vector3 posInPixel)
        {
            t.position = P2UVec3(posInPixel);
        }
        /// <summary>
        /// 设置变换的坐标，以像素为单位
        /// </summary>
        /// <param name="t"></param>
        /// <param name="posInPixel"></param>
        public static void SetPosition(this Transform t, Vector2 posInPixel)
        {
            // This overload and the (x, y) overload set z to 0, while the Vector3 overload keeps
            // the given z.
            t.position = new Vector3(P2U(posInPixel.x), P2U(posInPixel.y), 0);
        }
        /// <summary>
        /// 设置变换的坐标，以像素为单位
        /// </summary>
        /// <param name="t"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void SetPosition(this Transform t, float x, float y)
        {
            t.position = new Vector3(P2U(x), P2U(y));
        }
        /// <summary>
        /// 设置变换的局部坐标，以像素为单位
        /// </summary>
        /// <param name="t"></param>
        /// <param name="posInPixel"></param>
        public static void SetLocalPosition(this Transform t, Vector3 posInPixel)
        {
            t.localPosition = P2UVec3(posInPixel);
        }
        /// <summary>
        /// 设置变换的局部坐标，以像素为单位
        /// </summary>
        /// <param name="t"></param>
        /// <param name="posInPixel"></param>
        public static void SetLocalPosition(this Transform t, Vector2 posInPixel)
        {
            t.localPosition = new Vector3(P2U(posInPixel.x), P2U(posInPixel.y), 0);
        }
        /// <summary>
        /// 设置变换的局部坐标，以像素为单位
        /// </summary>
        /// <param name="t"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void SetLocalPosition(this Transform t, float x, float y)
        {
            t.localPosition = new Vector3(P2U(x), P2U(y));
        }
        /// <summary>
        /// 方向向量数组
        /// </summary>
        public static Vector2[] Direction4Vecs = { Vector2.down, Vector2.right, Vector2.up, Vector2.left };
        /// <summary>
        /// 方向旋转数组
        /// </summary>
        public static Quaternion[] Direction4Rots = { Quaternion.Euler(0, 0, 180), Quaternion.Euler(0, 0, -90), Quaternion.identity, Quaternion.Euler(0, 0, 90) };
        /// <summary>
        /// 方向命名数组
        /// </summary>
        public static string[] Direction4Strings = { "down", "right", "up", "left" };
        /// <summary>
        /// 从 Direction4 转换为 方向向量
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static Vector2 Dir2Vec(Direction4 d)
        {
            // The cast indexes in enum order, so passing None (-1) throws
            // IndexOutOfRangeException.
            return Direction4Vecs[(int)d];
        }
        /// <summary>
        /// 从 Direction4 转换为 方向旋转值
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static Quaternion Dir2Rot(Direction4 d)
        {
            // Up maps to the identity rotation; rotating Vector2.up by each entry gives the
            // matching entry of Direction4Vecs, for example -90 about z for Right.
            return Direction4Rots[(int)d];
        }
        /// <summary>
        /// 从 Direction4 转换为 方向名字
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static string Dir2Str(Direction4 d)
        {
            // The names are lower-case, so Direction4.Left gives "left".
            return Direction4Strings[(int)d];
        }
    }
}
