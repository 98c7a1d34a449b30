/*
 * Turns touch and mouse positions into gesture types, using a small fixed pool of slots with one
 * slot per active touch. Callers feed TouchBegan, TouchMoved and TouchEnded for a touch id.
 * TouchBegan claims a free slot and, when drawing is on, attaches a gesture object under the
 * camera whose recognizer also receives the points. TouchEnded sets the slot's type and decides
 * whether another live slot turns it into a two-touch gesture. Callers then read the result with
 * GetGesture and release or park the slot with ClearTouch. Init must run before anything uses
 * m_Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameGestures
{
	public const int		c_TouchesCount = 2;

	public const float		c_TapTime = 2.0f;
	/// <summary>
	/// Not a constant despite its prefix: InitGestureTouch sets it to 7% of the screen height, e.g.
	/// 75.6 pixels on a 1080-pixel screen. Until then it is 0, so any movement at all rules out a
	/// tap.
	/// </summary>
	public static float		c_TapDistance = 0;
	
	/// <summary>
	/// A tap ending within this many seconds of the last recorded Tap becomes a DoubleTap.
	/// </summary>
	private const float		c_DoubleTapTime = 0.3f;
	
	private const float		DefaultDistanceZ = 1.0f;


	/// <summary>
	/// A slot whose touchId equals this value is free, so -1 can never serve as a real touch id.
	/// </summary>
	public const int		m_CustomTouchId = -1;

	/// <summary>
	/// Shared by all slots. It is reset to 0 after a DoubleTap, so a third quick tap counts as a
	/// plain Tap again instead of another DoubleTap.
	/// </summary>
	private static float	m_LastTapTime;

	/// <summary>
	/// Holds c_TouchesCount slots, so only two touches are tracked at once; TouchBegan ignores a
	/// touch when no slot is free.
	/// </summary>
	public GestureTouch[]	m_GestureTouch;

	public static GameGestures	m_Instance;

	/// <summary>
	/// When true, TouchBegan needs a gesture object from PrefabManager and the recognizer's result
	/// drives TouchEnded. When false, slots run without a recognizer and only the tap check in
	/// CheckForGesture applies.
	/// </summary>
	private bool			m_DrawGestures = true;
	public enum GestureType : int 
	{ 
		None,
		TouchStarted,
		TouchFinished,
		Tap,
		DoubleTap,
		TapTwoFingers,
		SwipeFromPerson,
		Swipe,
		AnySwipe,
		DoubleSwipeOut,
		Circle,
		Triangle,
		Rectangle,
		Infinity,
		TickUp,
		TickLeft,
		TickRight,
		TickDown,
		Star,
		CameraRotation,
		Locked,
		Count
	};
	
	/// <summary>
	/// Repeated calls do nothing. ActivateGestures and every caller of m_Instance dereference the
	/// instance without a null check.
	/// </summary>
	public static void		Init()
	{
		if (m_Instance == null)
		{
			m_Instance = new GameGestures();
			m_Instance.InitGestureTouch();
		}
	}

	public static void		ActivateGestures(bool active)
	{
		m_Instance.m_DrawGestures = active;
	}

	private void InitGestureTouch()
	{
		m_GestureTouch = new GestureTouch[c_TouchesCount];
		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			m_GestureTouch[i] = new GestureTouch();
		}

		c_TapDistance = Screen.height * 0.07f;
	}

	/// <summary>
	/// First frees any slot still holding this id, so a repeated begin restarts the touch instead
	/// of tracking it twice. It then claims the first free slot. If drawing is on but no gesture
	/// object is available, it returns before claiming, so later events for this id find no slot.
	/// </summary>
	public void TouchBegan(int touchId, Vector2 pos)
	{
		if (m_GestureTouch == null) return;

		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			if (m_GestureTouch[i].touchId == touchId) 
				m_GestureTouch[i].RemoveGesture();
		}

		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			if (m_GestureTouch[i].touchId == m_CustomTouchId)
			{
				if (m_DrawGestures)
				{
					var gesture = PrefabManager.GetGesture();
					if (gesture != null)
					{
						var trm = gesture.m_Transform;
						// Places the gesture object one unit in front of the real camera,
						// unrotated, so it follows the camera.
						trm.parent = CameraTracker.m_RealCameraTrm;
						trm.localPosition = Vector3.forward * DefaultDistanceZ;
						trm.localRotation = Quaternion.identity;
						m_GestureTouch[i].m_Recognizer = gesture.m_Initializer as GestureRecognizer;
					}
					else
					{
						return;
					}
				}

				// Resetting the points, the flags and the type here lets a slot freed by
				// RemoveGesture be reused without leftover data.
				m_GestureTouch[i].touchId = touchId;
				m_GestureTouch[i].touchPoints.Clear();
				m_GestureTouch[i].touchPoints.Add(pos);

				m_GestureTouch[i].startTouchTime = Time.realtimeSinceStartup;
				m_GestureTouch[i].b_WillBeUsedForMultiTouch = false;

				m_GestureTouch[i].type = GestureType.TouchStarted;
				m_GestureTouch[i].b_AlreadyRecognized = false;

				break;
			}
		}
	}

	public void TouchMoved(int touchId, Vector2 pos)
	{
		if (m_GestureTouch == null) return;

		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			if (m_GestureTouch[i].touchId == touchId)
			{
				m_GestureTouch[i].touchPoints.Add(pos);
				if (m_GestureTouch[i].m_Recognizer != null)
				{
					m_GestureTouch[i].m_Recognizer.AddPoint(pos);
				}
				break;
			}
		}
	}

	private struct LineParams
	{
		public Vector2		m_Direction;
		public Vector2		m_DirectionNormalized;
		public float		m_Distance;
	}

	/// <summary>
	/// Only a slot that has a recognizer, or any slot while drawing is off, is classified. A slot
	/// already marked recognized only becomes TouchFinished. Otherwise the recognizer's last result
	/// sets the type: Line becomes Swipe, and each tick also stores a cast point. Any other result,
	/// or a missing recognizer, falls back to CheckForGesture, which can set only Tap or DoubleTap
	/// and otherwise leaves TouchStarted.
	/// </summary>
	public void TouchEnded(int touchId, Vector2 pos)
	{
		if (m_GestureTouch == null) return;

		for (int id = 0; id < m_GestureTouch.Length; ++id)
		{
			if (m_GestureTouch[id].touchId == touchId)
			{
				m_GestureTouch[id].endTouchTime = Time.realtimeSinceStartup;

				if (m_GestureTouch[id].m_Recognizer != null || !m_DrawGestures)
				{
					if (m_GestureTouch[id].b_AlreadyRecognized)
						m_GestureTouch[id].type = GestureType.TouchFinished; 
					else
					{
						if (m_GestureTouch[id].m_Recognizer == null)
							CheckForGesture(m_GestureTouch[id]);
						else
						{
						var gesture = m_GestureTouch[id].m_Recognizer.GetLastGesture();
						switch(gesture)
						{
							case GestureRecognizer.GestureType.Line:
								m_GestureTouch[id].type = GestureType.Swipe;
								break;
							case GestureRecognizer.GestureType.TickUp:
								m_GestureTouch[id].type = GestureType.TickUp;
								m_GestureTouch[id].m_CastPoint = m_GestureTouch[id].m_Recognizer.CalculateCastPoint();
								break;
							case GestureRecognizer.GestureType.TickDown:
								m_GestureTouch[id].type = GestureType.TickDown;
								m_GestureTouch[id].m_CastPoint = m_GestureTouch[id].m_Recognizer.CalculateCastPoint();
								break;
							case GestureRecognizer.GestureType.TickRight:
								m_GestureTouch[id].type = GestureType.TickRight;
								m_GestureTouch[id].m_CastPoint = m_GestureTouch[id].m_Recognizer.CalculateCastPoint();
								break;
							case GestureRecognizer.GestureType.TickLeft:
								m_GestureTouch[id].type = GestureType.TickLeft;
								m_GestureTouch[id].m_CastPoint = m_GestureTouch[id].m_Recognizer.CalculateCastPoint();
								break;
							default:
								CheckForGesture(m_GestureTouch[id]);
								break;
						}
						}

						// Another held slot that is not parked for animation makes this touch half
						// of a two-touch gesture. The slot is then freed but keeps its data, and
						// the partner reads that data through CheckForMultiGesture when it ends. A
						// Tap whose partner can no longer be a tap cancels both touches.
						for (int i = 0; i < m_GestureTouch.Length; ++i)
						{
							if (id != i && m_GestureTouch[i].touchId != m_CustomTouchId && !m_GestureTouch[i].b_WaitingForAnimation)
							{
								// Special circumstance for Tap, TapTwoFingers
								if (m_GestureTouch[id].type == GestureType.Tap && !m_GestureTouch[i].CanBeTap())
								{
									m_GestureTouch[i].CancelGesture();
									m_GestureTouch[id].CancelGesture();
									return;
								}

								m_GestureTouch[id].b_WillBeUsedForMultiTouch = true;
								break;
							}
						}

						if (!m_GestureTouch[id].b_WillBeUsedForMultiTouch)
						{
							CheckForMultiGesture(m_GestureTouch[id]);
						}
						else 
							m_GestureTouch[id].RemoveGesture();
					}
				}
			}
		}
	}

	public void TouchCancelled(int touchId)
	{
		if (m_GestureTouch == null) return;

		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			if (m_GestureTouch[i].touchId == touchId)
			{
				m_GestureTouch[i].CancelGesture();
				break;
			}
		}
	}

	/// <summary>
	/// Per-touch record: the screen points collected so far, timing, the resolved type, and the
	/// recognizer object that draws and classifies the stroke.
	/// </summary>
	public class GestureTouch
	{
		public GestureRecognizer		m_Recognizer;
		public Vector2					m_CastPoint;

		public int						touchId = m_CustomTouchId;
		public List<Vector2>			touchPoints = new List<Vector2>(); 
		public float					startTouchTime;
		public float					endTouchTime;
		public GestureType				type;
		/// <summary>
		/// GetGesture hides a slot with this flag set, and CheckForMultiGesture clears it on the
		/// partner that ends second.
		/// </summary>
		public bool						b_WillBeUsedForMultiTouch;

		/// <summary>
		/// A parked slot keeps its id, but TouchEnded's partner search skips it.
		/// </summary>
		public bool						b_WaitingForAnimation;

		public bool						b_AlreadyRecognized;
		public Vector2					m_ReturnPoint;

		public void CancelGesture()
		{
			MarkAsRecognized();
			type = GestureType.None;
			RemoveGesture();
		}

		public void MarkAsRecognized()
		{
			b_AlreadyRecognized = true;
		}

		public Vector2 GetFirstPoint()
		{
			return touchPoints[0];
		}

		/// <summary>
		/// Frees the slot by resetting touchId but leaves the points, type and flags in place;
		/// CheckForMultiGesture depends on that.
		/// </summary>
		public void RemoveGesture()
		{
			touchId = m_CustomTouchId;
			if (m_Recognizer != null)
			{
				m_Recognizer.RemoveGesture();
				m_Recognizer = null;
			}
			b_WaitingForAnimation = false;
		}

		public void SaveGestureForWaiting()
		{
			if (m_Recognizer != null)
			{
				m_Recognizer.AnimateWaiting();
			}
			b_WaitingForAnimation = true;
		}

		public Vector2 GetLastPoint()
		{
			return touchPoints[touchPoints.Count - 1];
		}

		/// <summary>
		/// Uses the same rules as CheckForGesture, timed from GameManager.m_LastRealTime. Every
		/// point must lie within c_TapDistance of the first point on each axis separately, so the
		/// allowed area is a box. With a limit of 75.6, a point 70 right and 70 up still counts.
		/// </summary>
		public bool CanBeTap()
		{
			if (GameManager.m_LastRealTime - startTouchTime > c_TapTime)
			{
				return false;
			}

			for (int n = 1; n < touchPoints.Count; ++n)
			{
				if (Mathf.Abs(touchPoints[0].x - touchPoints[n].x) > c_TapDistance ||
					Mathf.Abs(touchPoints[0].y - touchPoints[n].y) > c_TapDistance)
					return false;
			}

			return true;
		}

		public Vector2		GetCastPoint()
		{
			switch(type)
			{
				case GestureType.TapTwoFingers:
					return m_CastPoint;
				case GestureType.Triangle:
					// Picks the point with the smallest y; on a tie the earliest such point wins.
					float lowestPoint = float.MaxValue;
					int lowestIndex = 0;

					for (int i = 0; i < touchPoints.Count; ++i)
					{
						if (touchPoints[i].y < lowestPoint)
						{
							lowestIndex = i;
							lowestPoint = touchPoints[i].y;
						}
					}
					return touchPoints[lowestIndex];
				case GestureType.Swipe:
					// A Swipe acts at the midpoint between its first and last points.
					return (touchPoints[0] + touchPoints[touchPoints.Count - 1]) / 2f;
				case GestureType.TickUp:
				case GestureType.TickLeft:
				case GestureType.TickRight:
				case GestureType.TickDown:
					return m_CastPoint;
				case GestureType.Circle:
				case GestureType.Infinity:
					return GetMiddlePoint();
				default:
					return GetLastPoint();
			}
		}

		public Vector2 GetTouchDirection()
		{
			return (touchPoints[touchPoints.Count - 1] - touchPoints[0]).normalized;
		}

		public Vector2 GetCenterPoint()
		{
			return (touchPoints[0] + touchPoints[touchPoints.Count - 1]) / 2f;
		}

		public Vector2 GetMiddlePoint()
		{
			Vector2 point = PrefabManager.Vector2Zero;

			foreach(Vector2 p in touchPoints)
				point += p;

			return point / touchPoints.Count;
		}

		public Vector2 GetQuaterPoint()
		{
			// Integer division, e.g. 10 points give index 2 here and index 7 in
			// GetThreeQuaterPoint.
			int index = touchPoints.Count / 4;
			return touchPoints[index];
		}

		public Vector2 GetThreeQuaterPoint()
		{
			int index = touchPoints.Count * 3 / 4;
			return touchPoints[index];
		}

		public Vector2 GetLowestPoint()
		{
			float maxY = float.MaxValue;
			int index = -1;
			for(int i = 0; i < touchPoints.Count; ++i)
			{
				if (maxY > touchPoints[i].y)
				{
					maxY = touchPoints[i].y;
					index = i;
				}
			}

			// The index stays -1 only when the list is empty, and then the indexing throws. Index
			// 0 returns the same first point either way.
			if (index < 1)
				return touchPoints[0];
			return touchPoints[index];
		}
	}

	/// <summary>
	/// With clear false the slot is parked through SaveGestureForWaiting instead of freed, so it
	/// keeps its id and recognizer.
	/// </summary>
	public void ClearTouch(int touchId, bool clear = true)
	{
		if (m_GestureTouch == null) 
			return;

		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			if (m_GestureTouch[i].touchId == touchId)
			{
				if (clear)
					m_GestureTouch[i].RemoveGesture();
				else
					m_GestureTouch[i].SaveGestureForWaiting();
			}
		}
	}

	/// <summary>
	/// Returns null when no slot holds the id, and also when the slot was deferred as half of a
	/// two-touch gesture.
	/// </summary>
	public GestureTouch	GetGesture(int touchId)
	{
		if (m_GestureTouch == null) 
			return null;

		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			if (m_GestureTouch[i].touchId == touchId)
			{
				if (m_GestureTouch[i].b_WillBeUsedForMultiTouch)
					return null;
				
				return m_GestureTouch[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Compares the touch that ended last with a freed partner still flagged for multi-touch. Two
	/// taps whose first points lie between 5% and 50% of the screen height apart become
	/// TapTwoFingers, cast at their midpoint; 300 px on a 1080-pixel screen gives 0.28. Two swipes
	/// whose first movement steps point in opposite directions (negative dot product) become
	/// DoubleSwipeOut. Both touches need at least two points.
	/// </summary>
	private void CheckForMultiGesture(GestureTouch gestureTouch)
	{
		if (m_GestureTouch == null) 
			return;

		for (int i = 0; i < m_GestureTouch.Length; ++i)
		{
			if (m_GestureTouch[i] != gestureTouch && m_GestureTouch[i].b_WillBeUsedForMultiTouch && !gestureTouch.b_WillBeUsedForMultiTouch)
			{
				// since this will be last check, it will be false for sure.
				m_GestureTouch[i].b_WillBeUsedForMultiTouch = false;

				if (m_GestureTouch[i].type == GestureType.Tap || m_GestureTouch[i].type == GestureType.DoubleTap)
				{
					if (gestureTouch.type == GestureType.Tap || gestureTouch.type == GestureType.DoubleTap)
					{
						float distance = (gestureTouch.GetFirstPoint() - m_GestureTouch[i].GetFirstPoint()).magnitude / Screen.height; // normalize it
						if (distance > 0.05f && distance < 0.5f)
						{
							gestureTouch.m_CastPoint = (gestureTouch.touchPoints[0] + m_GestureTouch[i].touchPoints[0]) / 2f;
							gestureTouch.type = GestureType.TapTwoFingers;	
						}
					}
				}

				if (m_GestureTouch[i].type == GestureType.Swipe || m_GestureTouch[i].type == GestureType.SwipeFromPerson)
				{
					if (gestureTouch.type == GestureType.Swipe || gestureTouch.type == GestureType.SwipeFromPerson)
					{
						Vector2 movement1 = m_GestureTouch[i].touchPoints[1] - m_GestureTouch[i].touchPoints[0];
						Vector2 movement2 = gestureTouch.touchPoints[1] - gestureTouch.touchPoints[0];
						if (Vector2.Dot(movement1, movement2) < 0f)
						{
							gestureTouch.type = GestureType.DoubleSwipeOut;
						}
					}
				}
			}
		}
	}

	private void CheckForGesture(GestureTouch gestureTouch)
	{
		if (m_GestureTouch == null) 
			return;

		float currentTime = Time.realtimeSinceStartup;

		bool clear = true;
		// Here clear means "still a tap"; it turns false as soon as one point leaves the
		// c_TapDistance box.
		if (currentTime - gestureTouch.startTouchTime <= c_TapTime)
		{
			// Check for TAP.
			for (int n = 1; n < gestureTouch.touchPoints.Count; ++n)
			{
				if (Mathf.Abs(gestureTouch.touchPoints[0].x - gestureTouch.touchPoints[n].x) > c_TapDistance ||
					Mathf.Abs(gestureTouch.touchPoints[0].y - gestureTouch.touchPoints[n].y) > c_TapDistance)
				{
					clear = false;
					break;
				}
			}

			if (clear)
			{
				if (currentTime - m_LastTapTime <= c_DoubleTapTime)
				{
					gestureTouch.type = GestureType.DoubleTap;
					m_LastTapTime = 0f;
				}
				else
				{
					gestureTouch.type = GestureType.Tap;
					m_LastTapTime = currentTime;
				}
				return;
			}
		}
	}
}
