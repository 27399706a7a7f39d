/*
 * Static hub shared across the framework. It holds the global event bus that GameBase raises its
 * game events on, a stopwatch, colour and byte formatting, localisation backed by the "lang"
 * config table and a persisted "lang" record, screenshots, cross-platform input wrappers, random
 * helpers, and a global object pool. Init starts the thread helper and file utility and then
 * resolves the app language, which requires App.Instance to exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Framework
{
	public static class Common
	{
		public delegate void OnVisitField( string[] arr );

		#region Init

		public static void Init() {
			Loom.Initialize();
			FileUtility.Init();

			InitLocalize();
		}

		public static void Update( object[] args ) {
		}

		#endregion

		#region Event

		/// <summary>
		/// The single process-wide emitter behind the static event methods.
		/// </summary>
		private static EventEmitter events = new EventEmitter();

		public static void OnEvent( string name, EventDelegate cb ) {
			events.OnEvent( name, cb );
		}

		public static void OffEvent( string name, EventDelegate cb ) {
			events.OffEvent( name, cb );
		}

		public static void EmitEvent( string name, params object[] param ) {
			events.EmitEvent( name, param );
		}

		public static bool IsEventOn( string name ) {
			return events.IsOnEvent( name );
		}

		public static Stopwatch stopWatch = new Stopwatch();

		public static void WatchStart() {
			stopWatch.Start();
		}

		public static double WatchStop() {
			// Returns the elapsed milliseconds and resets, so the next WatchStart counts from
			// zero.
			stopWatch.Stop();
			TimeSpan ts = stopWatch.Elapsed;
			stopWatch.Reset();
			return ts.TotalMilliseconds;
		}

		public static double WatchPeek() {
			// Because WatchStop resets, each peek returns the time since the last start or peek,
			// and timing continues from zero.
			double t = WatchStop();
			stopWatch.Start();
			return t;
		}

		#endregion

		#region Common

		public static string EncodeColor( Color c ) {
			// The shift drops alpha, and the mask removes sign extension. For example, red
			// (1,0,0,1) packs to 0xFF0000FF, which is negative as an int; >>8 gives 0xFFFF0000,
			// and the mask leaves 0xFF0000, so the result is "FF0000".
			int c2 = ( 0xFFFFFF & ( ColorToInt( c ) >> 8 ) );
			return DecimalToHex( c2 );
		}

		public static int ColorToInt( Color c ) {
			// Red occupies the top byte, so any red of 128 or more makes the result negative.
			int retVal = 0;
			retVal |= Mathf.RoundToInt( c.r * 255f ) << 24;
			retVal |= Mathf.RoundToInt( c.g * 255f ) << 16;
			retVal |= Mathf.RoundToInt( c.b * 255f ) << 8;
			retVal |= Mathf.RoundToInt( c.a * 255f );
			return retVal;
		}

		public static string DecimalToHex( int num ) {
			// Only the low 24 bits are kept, printed as exactly six uppercase hex digits.
			num &= 0xFFFFFF;
			return num.ToString( "X6" );
		}

		public static byte[] String2Bytes( string s ) {
			return Encoding.UTF8.GetBytes( s );
		}

		public static string Bytes2String( byte[] bytes ) {
			return Encoding.UTF8.GetString( bytes );
		}

		public static string Bytes2StringHex( byte[] bytes ) {
			string r = string.Empty;
			foreach ( byte b in bytes ) {
				r += ( b.ToString( "x2" ).ToLower() );
			}
			return r;
		}

		private static string[] byteNumUnitArray = { "b", "k", "m", "g" };

		public static string ConvertByteNum( long byteNum, string format = "f3" ) {
			int unitIndex = 0;
			double v = byteNum;
			// Divides while strictly above 1024, stopping at "g". For example, 2048 gives
			// "2.000k", while 1024 stays "1024.000b".
			while ( v > 1024 && unitIndex < byteNumUnitArray.Length - 1 ) {
				v /= 1024;
				unitIndex++;
			}
			return v.ToString( format ) + byteNumUnitArray[unitIndex];
		}

		public static long MemMonoUsed {
			get { return Profiler.GetMonoUsedSize(); }
		}

		public static long MemMono {
			get { return Profiler.GetMonoHeapSize(); }
		}

		public static long MemTotal {
			get { return Profiler.GetTotalReservedMemory(); }
		}

		public static long MemUsed {
			get { return Profiler.GetTotalAllocatedMemory(); }
		}

		public static long MemFree {
			get { return Profiler.GetTotalUnusedReservedMemory(); }
		}

		#endregion

		#region Localize

		private static SystemLanguage appLanguage = SystemLanguage.English;
		public const string eventChangeLanguage = "common.change.lang";

		public static SystemLanguage AppLanguage {
			get { return appLanguage; }
			set { ChangeLanguage( value ); }
		}

		public static void InitLocalize() {
			SystemLanguage[] langs = Framework.App.Instance.supportedLanguages;
			// With no supported languages, appLanguage stays English. A saved record always wins.
			// Otherwise the first supported language is used, replaced by the device language if
			// it is in the list, with plain Chinese treated as ChineseSimplified.
			if ( langs.Length > 0 ) {
				int lang = Record.Get( "lang", -1 );
				if ( lang == -1 ) {
					appLanguage = langs[0];

					SystemLanguage sl = Application.systemLanguage;
					if ( sl == SystemLanguage.Chinese )
						sl = SystemLanguage.ChineseSimplified;

					for ( int i = 0; i < langs.Length; i++ ) {
						if ( sl == langs[i] ) {
							appLanguage = langs[i];
							break;
						}
					}
				} else {
					appLanguage = (SystemLanguage)lang;
				}
			}
		}

		public static string String( string id ) {
			JsonObject row = Framework.App.Config.GetJson( "lang", id );
			// The column key is the language enum's numeric value as text. A literal backslash-n
			// in the data becomes a newline, and a missing row yields "Missing String".
			return row == null ? "Missing String" : row[((int)appLanguage).ToString()].ToString().Replace("\\n","\n");
		}

		public static string String( int id ) {
			return String( id.ToString() );
		}

		public static string StringFormat( string format, params object[] args ) {
			return string.Format( format, args );
		}

		public static string StringFormat( int formatId, params object[] args ) {
			return string.Format( String( formatId ), args );
		}

		public static void ChangeLanguage( SystemLanguage lang ) {
			// Persists and notifies only on a real change.
			if ( appLanguage != lang ) {
				appLanguage = lang;
				Record.Set( "lang", (int)lang );
				EmitEvent( eventChangeLanguage, lang );
			}
		}

		#endregion

		public static GameObjectPool gameObjectPool = new GameObjectPool();

		public const string 		ASSETBUNDLE_EXT = ".ab";

		public static string 		platformName 	= "Android";
		public static readonly Vector2 vector2Center = new Vector2( 0.5f, 0.5f );

		public static void CaptureScreenshot( string file ) {
			Rect rect = new Rect( 0, 0, Screen.width, Screen.height );
			// Captures the full screen without alpha. The texture is destroyed after the PNG is
			// written, and file is appended directly to persistentPath.
			Texture2D screenShot = new Texture2D( (int)rect.width, (int)rect.height, TextureFormat.RGB24, false );
			screenShot.ReadPixels( rect, 0, 0 );
			screenShot.Apply();

			string path = FileUtility.persistentPath + file;
			File.WriteAllBytes( path, screenShot.EncodeToPNG() );
			Object.Destroy( screenShot );
		}

		#region Input

		public static float AxisX {
			get { return CrossPlatformInputManager.GetAxis( "Horizontal" ); }
		}

		public static float AxisY {
			get { return CrossPlatformInputManager.GetAxis( "Vertical" ); }
		}

		public static bool GetButton( string name ) {
			return CrossPlatformInputManager.GetButton( name );
		}

		public static bool GetButtonDown( string name ) {
			return CrossPlatformInputManager.GetButtonDown( name );
		}

		public static bool GetButtonUp( string name ) {
			return CrossPlatformInputManager.GetButtonUp( name );
		}

		#endregion

		public static void SetDebug( bool setup = true ) {
			UIDebug.Setup( setup );
		}

		/// <summary>
		/// For example, "a-b;c-d" calls cb with ["a","b"] and then ["c","d"]. Empty input and empty
		/// groups are skipped.
		/// </summary>
		public static void VisitField( string f, OnVisitField cb, char sep = '-' ) {
			if ( f.Length > 0 ) {
				string[] groups = f.Split( new char[] { ';' } );
				foreach ( string group in groups ) {
					if ( group.Length > 0 ) {
						string[] parts = group.Split( new char[] { sep } );
						cb( parts );
					}
				}
			}
		}

		public static int RandomValue( int count, int min = 0 ) {
			// The int Range excludes its maximum, giving min to min+count-1. The float overload
			// below includes its maximum.
			return Random.Range( min, count + min );
		}

		public static float RandomValue( float count, float min = 0 ) {
			return Random.Range( min, count + min );
		}

		public static bool RandomCheck( int v, int total = 100 ) {
			// Succeeds with probability v/total; for example, v = 30 out of 100 gives a 30%
			// chance.
			int r = Random.Range( 0, total );
			return r < v;
		}

		public static bool RandomCheck( float v, float total = 100 ) {
			float r = Random.Range( 0f, total );
			return r < v;
		}

		/// <summary>
		/// A partial Fisher–Yates shuffle that returns need distinct indices from 0..num-1, or all
		/// num when need is -1. Weights are indexed by original index, so weights must have at
		/// least num entries.
		/// </summary>
		public static int[] RandomIndex( int num, int need = -1, int[] weights = null ) {
			if ( need == -1 ) {
				need = num;
			}

			int[] s = new int[need];
			int[] o = new int[num];
			// 序列化原始数组内容
			for ( int i = 0; i < num; i++ ) {
				o[i] = i;
			}

			int totalWeight = 0;
			// 如果参数weights不为空，计算权重值
			if ( weights != null ) {
				for ( int i = 0; i < weights.Length; i++ ) {
					totalWeight += weights[i];
				}
			}

			int c = num;
			// 根据生成随机数的范围，随机从待存储数组中提取
			for ( int i = 0; i < need; i++ ) {
				// The pool is exhausted when need exceeds num. o still holds every index, so
				// picking restarts over the full set and values begin to repeat.
				if ( c <= 0 ) {
					c = num;
				}

				int rindex = 0;
				// 如果参数weights为NULL，按原始逻辑执行
				if ( totalWeight == 0 ) {
					rindex = Random.Range( 0, c );
				} else {
					// The weights follow the items still in the pool, in their shuffled positions.
					int[] poolWeights = new int[c];
					int poolTotal = 0;
					for ( int j = 0; j < c; j++ ) {
						poolWeights[j] = weights[o[j]];
						poolTotal += poolWeights[j];
					}
					rindex = RandomWeight( poolWeights, poolTotal );
				}
				// 将随机数放入结果数组
				s[i] = o[rindex];
				// 将结果数组索引提取值填入原始数组，并将末尾索引的值填入提取位置
				o[rindex] = o[c - 1];
				o[c - 1] = s[i];
				c--;
			}
			// 返回一个结果数组
			return s;
		}

		/// <summary>
		/// Returns an index with probability weight/total; a single-entry or empty array returns 0
		/// without drawing. For example, with [1,2,3] and total 6, c of 0 gives 0, c of 1–2 gives
		/// 1, and c of 3–5 falls through to the last index 2.
		/// </summary>
		public static int RandomWeight( int[] weights, int total = -1 ) {
			if ( weights.Length <= 1 ) {
				return 0;
			}

			if ( total == -1 ) {
				total = 0;
				for ( int i = 0; i < weights.Length; i++ ) {
					total += weights[i];
				}
			}

			int c = Random.Range( 0, total );
			int wT = 0;
			for ( int i = 1; i < weights.Length; i++ ) {
				int v = weights[i - 1];
				// A zero weight owns no range, so it is skipped without advancing wT.
				if ( v == 0 ) {
					continue;
				}

				if ( c >= wT && c < wT + v ) {
					return i - 1;
				}
				wT += v;
			}

			return weights.Length - 1;
		}

		public static void PoolRegister( string k, GameObject v ) {
			gameObjectPool.AddPrefab( k, v );
		}

		public static GameObject PoolCreate( string k ) {
			return gameObjectPool.New( k );
		}

		public static void PoolDestroy( GameObject go ) {
			gameObjectPool.Delete( go );
		}

		#region Encryption and Decryption

		public static int XOR_CODE = 174;
		/// <summary>
		/// XOR is its own inverse, so applying this twice returns the original value.
		/// </summary>
		public static int XOR( int i ) {
			return i ^ XOR_CODE; // for encryption or decryption
		}
		#endregion
	}

}
