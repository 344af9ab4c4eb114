/*
 * Collects static helpers used across the game: app exit and scene changes through GameEntry,
 * delayed callbacks run by DOTween tweens or coroutines, recursive child lookup and child
 * destruction on transforms, renderer-bounds overlap tests, parsing and joining of delimited
 * number strings, weighted random picks, list shuffling and random nickname assembly. The class
 * keeps no fields, so every helper works from its arguments, Unity's random generator and
 * GameEntry components. The scene helpers cast the current procedure, so they require the running
 * procedure to be of the expected type.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace FenriNex
{
	public static class Utils
	{
		public static void ExitApp()
		{
			UnityGameFramework.Runtime.GameEntry.Shutdown(UnityGameFramework.Runtime.ShutdownType.Quit);
		}

		/// <summary>
		/// Hashes the UTF-8 bytes of str with MD5 and writes the 16-byte digest as 32 hex
		/// characters; each byte is formatted as uppercase X2 and the whole string lowercased at
		/// the end.
		/// </summary>
		public static string Md5(string str)
		{
			var sb = new StringBuilder();

			var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
			for (var i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("X2"));
			}

			return sb.ToString().ToLower();
		}

		/// <summary>
		/// Runs action once after time seconds by tweening a throwaway local counter from 0 to 100;
		/// the tween exists only for its duration and OnComplete callback and is bound to no
		/// object, and killing the returned Tweener cancels the action.
		/// </summary>
		public static Tweener DelayAction_ByTweenerGlobe(float time, TweenCallback action)
		{
			int delayActionCount = 0;
			return DOTween.To(
				() => delayActionCount,
				x => delayActionCount = x,
				100,
				time
			).OnComplete(action);
		}

		/// <summary>
		/// Delays action by time seconds using a zero-offset blendable local move on objTransform,
		/// so the tween stays tied to that transform without moving it.
		/// </summary>
		public static Tweener DelayAction_ByTweener(this Transform objTransform, float time, TweenCallback action)
		{
			// A non-positive delay runs the action at once and returns null, so callers must allow
			// a null tweener.
			if (time <= 0)
			{
				if (action != null)
				{
					action.Invoke();
				}
				return null;
			}
			return objTransform.DOBlendableLocalMoveBy(Vector3.zero, time).OnComplete(action);
		}

		/// <summary>
		/// 延迟执行（带基础延时为0时的保护措施）
		/// </summary>
		/// <param name="target">The target object we wish to be bound to</param>
		/// <param name="action">Action to call</param>
		/// <param name="delayTime">Time in seconds</param>
		public static Coroutine DelayAction_ByCo(this MonoBehaviour target, Action action, float delayTime = 0)
		{
			// An object inactive in the hierarchy cannot run coroutines, so the action is dropped
			// and null returned instead.
			if (!target.gameObject.activeInHierarchy)
				return null;

			// The coroutine runs on target, so disabling or destroying target stops it before the
			// action fires.
			return target.StartCoroutine(DelayAction_ByCo2(action, delayTime));
		}

		static IEnumerator DelayAction_ByCo2(Action action, float delayTime)
		{
			// With no positive delay the coroutine calls action without yielding, so it runs
			// inside the StartCoroutine call itself.
			if (delayTime > 0)
				yield return new WaitForSeconds(delayTime);
			action();
		}

		public static void ChangeScene(SceneId sceneId)
		{
			// The current procedure must derive from ProcedureBase for this cast; it then passes
			// its own procedure owner along with the target scene.
			ProcedureBase proc = (ProcedureBase)GameEntry.Procedure.CurrentProcedure;
			proc.ChangeSceneProcedure(proc.m_ProcedureOwner, sceneId);
		}

		/// <summary>
		/// 场景重载
		/// </summary>
		public static void ReloadScene()
		{
			((ProcedureChangeScene)GameEntry.Procedure.CurrentProcedure).ReloadScene();
		}

		/// <summary>
		/// 通用消息提示
		/// </summary>
		public static void ShowMsg(string msg, float time = 1)
		{
			GameEntry.UIObjectPool.SpawnShowMsg(msg, time);
		}

		/// <summary>
		/// 都把它放在Util类里面把,以后还要用
		/// </summary>
		/// <param name="trans">父亲节点</param>
		/// <param name="childName">子节点名字</param>
		public static Transform FindChild_ByLoop(this Transform trans, string childName)
		{
			//先在子节点里找,找到了直接return
			Transform child = trans.Find(childName);
			// For a plain name Transform.Find checks only direct children, so a hit here is the
			// shallowest match under trans.
			if (child != null)
				return child;

			//没有找到就直接在子节点里迭代 
			Transform grandson = null;
			// Otherwise each child is searched depth first in sibling order, so a match anywhere
			// in an earlier child's subtree wins over one under a later child.
			for (int i = 0; i < trans.childCount; i++)
			{
				child = trans.GetChild(i);
				grandson = child.FindChild_ByLoop(childName);
				if (grandson != null)
					return grandson;
			}
			//如果没有找到,就返回空
			return null;
		}

		/// <summary>
		/// Same search as the non-generic overload, returning T from the found transform; the
		/// result is null when no child matches or the match has no T.
		/// </summary>
		public static T FindChild_ByLoop<T>(this Transform trans, string childName) where T : UnityEngine.Object
		{
			//先在子节点里找,找到了直接return
			Transform child = trans.Find(childName);
			if (child != null)
				return child.GetComponent<T>();

			//没有找到就直接在子节点里迭代 
			Transform grandson = null;
			for (int i = 0; i < trans.childCount; i++)
			{
				child = trans.GetChild(i);
				// Recursion goes through the non-generic overload, so deeper levels return
				// Transforms and GetComponent is applied only to the final match.
				grandson = child.FindChild_ByLoop(childName);
				if (grandson != null)
					return grandson.GetComponent<T>();
			}
			//如果没有找到,就返回空
			return null;
		}

		public static void DestroyAllChildren(Transform trans, bool includeSelf = false)
		{
			// Lists the root too, and inactive objects.
			var lis = trans.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < lis.Length; i++)
			{
				var item = lis[i];
				// The root is skipped unless includeSelf is set; Destroy takes effect at the end
				// of the frame, so every listed object is still in place while the loop runs.
				if (includeSelf || item != trans)
				{
					UnityEngine.Object.Destroy(item.gameObject);
				}
			}
		}

		/// <summary>
		/// 基于包围盒的碰撞检测 
		/// </summary>
		public static bool IsCollide_ByBounds(Renderer render1, Renderer render2)
		{
			// Compares the world-space axis-aligned boxes of the two renderers, so objects whose
			// boxes overlap count as colliding even if their shapes do not touch.
			return render1.bounds.Intersects(render2.bounds);
		}

		/// <summary>
		/// 基于包围盒的碰撞检测 
		/// </summary>
		public static bool IsCollide_ByBounds(GameObject go1, GameObject go2)
		{
			// Both objects need a Renderer, since the two renderers are passed straight to the
			// overload above.
			var render1 = go1.GetComponent<Renderer>();
			var render2 = go2.GetComponent<Renderer>();
			return IsCollide_ByBounds(render1, render2);
		}

		/// <summary>
		/// 基于包围盒的碰撞检测 
		/// </summary>
		public static bool IsCollide_ByPosBounds(Vector3 pos1, GameObject go2)
		{
			var render2 = go2.GetComponent<Renderer>();
			// True when pos1 lies inside the world-space bounding box of go2's renderer.
			return render2.bounds.Contains(pos1);
		}

		/// <summary>
		/// Null or empty input returns null, unlike String2IntList, which returns an empty list;
		/// "3,4" with ',' gives {3, 4}, and Convert.ToInt32 throws on any piece that is not an
		/// integer, including the empty piece in "3,,4".
		/// </summary>
		public static int[] String2IntArr(string res, char split)
		{
			if (string.IsNullOrEmpty(res))
				return null;

			var reses = res.Split(split);
			var ret = new int[reses.Length];
			for (int i = 0; i < reses.Length; i++)
			{
				ret[i] = Convert.ToInt32(reses[i]);
			}
			return ret;
		}

		public static List<int> String2IntList(string res, char split)
		{
			var list = new List<int>();
			if (string.IsNullOrEmpty(res))
				return list;

			var reses = res.Split(split);
			for (int i = 0; i < reses.Length; i++)
			{
				list.Add(Convert.ToInt32(reses[i]));
			}
			return list;
		}

		public static List<float> String2FloatList(string res, char split)
		{
			var list = new List<float>();
			if (string.IsNullOrEmpty(res))
				return list;

			var reses = res.Split(split);
			for (int i = 0; i < reses.Length; i++)
			{
				// Parses with the invariant culture so "1.5" reads as one and a half whatever the
				// device locale.
				list.Add(Convert.ToSingle(reses[i], System.Globalization.CultureInfo.InvariantCulture));
			}
			return list;
		}

		public static string IntList2String(List<int> lst, char split)
		{
			var sb = new StringBuilder();
			foreach (var v in lst)
			{
				// Each value is preceded by split and the leading one trimmed afterwards, so [1,
				// 2] with ',' gives "1,2" and an empty list gives "".
				sb.Append(split);
				sb.Append(v);
			}
			return sb.ToString().TrimStart(split);
		}

		public static string IntArr2String(int[] lst, char split)
		{
			var sb = new StringBuilder();
			foreach (var v in lst)
			{
				// Same joining as IntList2String, applied to an array.
				sb.Append(split);
				sb.Append(v);
			}
			return sb.ToString().TrimStart(split);
		}

		/// <summary>
		/// 扩展方法
		/// </summary>
		public static int ToInt(this string source)
		{
			return Convert.ToInt32(source);
		}

		/// <summary>
		/// Uses the invariant culture, so a dot is always the decimal separator.
		/// </summary>
		public static float ToFloat(this string source)
		{
			return Convert.ToSingle(source, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Two digits for each part after the first: "1.2.3" gives 10203.
		/// </summary>
		public static int ToVersionCode(this string source)
		{
			int code = 0;
			foreach (string part in source.Split('.'))
				code = code * 100 + Convert.ToInt32(part);
			return code;
		}

		public static int ToInt(this JsonData source)
		{
			// Converts through the JSON value's ToString text and Convert.ToInt32, so that text
			// must be an integer.
			return source.ToString().ToInt();
		}

		#region 算法
		/// <summary>
		/// 列表随机排序
		/// </summary>
		public static List<T> RandomSortList<T>(List<T> ListT)
		{
			List<T> newList = new List<T>();
			foreach (T item in ListT)
			{
				// Inserts each item at a random index from 0 through the current count, since the
				// int Random.Range excludes its maximum, which gives every ordering the same
				// chance; the input list is left unchanged.
				newList.Insert(UnityEngine.Random.Range(0, newList.Count + 1), item);
			}
			return newList;
		}

		public static void ClearChild(this Transform parent)
		{
			// Destroy is deferred to the end of the frame, so children keep their indices and
			// GetChild(i) stays valid through the loop; only direct children are destroyed, their
			// descendants going with them.
			int childCount = parent.childCount;

			for (int i = 0; i < childCount; i++)
			{
				MonoBehaviour.Destroy(parent.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// 概率抽取 整数数组
		/// </summary>
		/// <param name="oddsList">整数数组</param>
		public static int GetRandomIndex(int[] oddsList)
		{
			// Picks an index with chance proportional to its weight: for {3, 0, 5} the sum is 8, a
			// draw of 0 to 2 returns 0 and a draw of 3 to 7 returns 2.
			int sum = 0;
			foreach (int value in oddsList)
			{
				sum += value;
			}

			int random = UnityEngine.Random.Range(0, sum);
			int index = 0;
			foreach (int value in oddsList)
			{
				// Zero weights are stepped over so they can never be chosen, while index still
				// advances to keep positions aligned.
				if (value == 0)
				{
					index += 1;
					continue;
				}
				if (random < value)
				{
					return index;
				}
				random -= value;
				index += 1;
			}
			// An empty array or one whose weights are all zero ends up here and yields 0.
			return 0;
		}

		/// <summary>
		/// 给出四种人物动作 以及它的出现比例 , 计算出一个动作
		/// </summary>
		public static DRPlayerAnim RandPlayerAnim(List<DRPlayerAnim> listPlayerAnim)
		{
			// Sums UseGailv as weights, draws a float in 0 to sum and walks the list subtracting
			// each weight until the draw fits; for weights {2, 0, 3} a draw of 4 passes the first
			// (4 > 2, leaving 2) and returns the third.
			float sum = 0f;
			foreach (DRPlayerAnim pa in listPlayerAnim)
			{
				sum += pa.UseGailv;
			}
			float random = UnityEngine.Random.Range(0, sum);
			foreach (DRPlayerAnim pa in listPlayerAnim)
			{
				if (pa.UseGailv != 0) //触发概率 为 0,则跳过
				{
					// Float Random.Range includes its maximum, and the <= test lets a draw equal
					// to sum still land on the last nonzero entry.
					if (random <= pa.UseGailv)
					{
						return pa;
					}
					random -= pa.UseGailv;
				}
			}
			// An empty list or all-zero weights returns null, so callers must handle having no
			// pick.
			return null;
		}

		/// <summary>
		/// 根据概率抽取 攻击状态
		/// </summary>
		public static DRAttackEffectAnim RandAttackEffectAnim(List<DRAttackEffectAnim> listAttackEffect, bool isPlayer)
		{
			// Same weighted walk as RandPlayerAnim, using PlayerGailv for the player side and
			// EmyGailv otherwise; returns null when those weights are all zero or the list is
			// empty.
			float sum = 0f;
			foreach (DRAttackEffectAnim item in listAttackEffect)
			{
				sum += isPlayer ? item.PlayerGailv : item.EmyGailv;
			}
			float random = UnityEngine.Random.Range(0, sum);
			foreach (DRAttackEffectAnim item in listAttackEffect)
			{
				int val = isPlayer ? item.PlayerGailv : item.EmyGailv;
				if (val != 0)//触发概率 为 0,则跳过
				{
					if (random <= val)
					{
						return item;
					}
					random -= val;
				}
			}
			return null;
		}

		/// <summary>
		/// 随机生成昵称
		/// </summary>
		public static string RandomNickName()
		{
			var table1 = GameEntry.DataTable.GetDataTable<DRNickName1>();
			var table2 = GameEntry.DataTable.GetDataTable<DRNickName2>();
			var table3 = GameEntry.DataTable.GetDataTable<DRNickName3>();
			// Each draw falls in 1 through the table's row count, so this relies on row ids
			// running from 1 without gaps.
			int random1 = UnityEngine.Random.Range(0, table1.Count) + 1;
			int random2 = UnityEngine.Random.Range(0, table2.Count) + 1;
			int random3 = UnityEngine.Random.Range(0, table3.Count) + 1;
			// A missing row gives a null text, which string interpolation writes as an empty
			// string, so the name just loses that part.
			var name1 = table1.GetDataRow(random1)?.TextContent;
			var name2 = table2.GetDataRow(random2)?.TextContent;
			var name3 = table3.GetDataRow(random3)?.TextContent;
			return $"{name1}{name2}{name3}";
		}

		#endregion
	}
}
