/*
 * Feeds Unity input into GameGestures every frame. The mouse button is sent as gesture touch id 1,
 * and real touches are copied into a three-slot GameTouch pool by UpdateTouches, where any slot
 * not reported in a frame counts as ended. Update forwards started and moved slots. For each ended
 * slot it reads the recognized gesture, lets m_OnGestureClbck decide between clearing it and
 * parking it, then frees the slot. Nothing runs until SetGesturesActive(true); Awake must run
 * first because it calls GameGestures.Init.
 */
using UnityEngine;

public class InputController : MonoBehaviour 
{
	private const float		c_MinimumPixelsToMove = 1f;
	
	public const int		m_CustomTouchId = -1;
	public const int		m_CustomTouchIdKeyboard = 99;

	public static InputController	m_Instance;

	public bool				m_SpectatorMode;

	/// <summary>
	/// GameGestures has only two slots, so a third simultaneous touch is tracked here but gets no
	/// gesture.
	/// </summary>
	private const int 		c_MaxGameTouches = 3;
	
	public GameTouch[]				m_GameTouches;

	/// <summary>
	/// Returning true clears the recognized gesture, while false keeps it parked as waiting.
	/// </summary>
	public static OnGestureRecognise			m_OnGestureClbck;

	/// <summary>
	/// True while mouse button 0 is held and touch id 1 has been started in GameGestures.
	/// </summary>
	private bool							m_TapCharged;
	/// <summary>
	/// Only its m_LastPoint is used: the last mouse position sent for touch id 1.
	/// </summary>
	private GameTouch						m_JoysticMove;

	public delegate void EventRotationHandler(float angle);

	public delegate bool OnGestureRecognise(GameGestures.GestureTouch touch);

    private event EventRotationHandler m_CheckRotationCallback;

    public void AddRotationListener(EventRotationHandler ev)
    {
    	m_CheckRotationCallback += ev;
    }

	public class GameTouch
	{
		public int 		touchId;
		public Vector2 	deltaMove;
		public Vector2 	startTouch;
		public Vector2 	lastTouch;
		public bool		updated;
		public TouchPhase		phase;
		public float	startTouchTime;
		/// <summary>
		/// Slots with this flag set are not forwarded to GameGestures but are still freed when they
		/// end.
		/// </summary>
		public bool		isJoystic;

		public Vector3	m_LastPoint;

		public GameTouch()
		{
			touchId = m_CustomTouchId;
			deltaMove = new Vector2(0f, 0f);
			isJoystic = false;
		}
	}

	private bool			m_GesturesActive;

	private void	Awake()
	{
		m_Instance = this;
		m_GameTouches = new GameTouch[c_MaxGameTouches];
		for (int i = 0; i < c_MaxGameTouches; ++i)
		{
			m_GameTouches[i] = new GameTouch();
		}
		m_JoysticMove = new GameTouch();

		GameGestures.Init();
	}

	/// <summary>
	/// Claims the first slot that is either free or already holds this id; a touch is ignored when
	/// all slots are taken.
	/// </summary>
	public void TouchBegan(int touchId, Vector2 touchPosition)
	{
		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			GameTouch gameTouch = m_GameTouches[i];
			if (gameTouch.touchId == m_CustomTouchId || gameTouch.touchId == touchId)
			{
				gameTouch.touchId = touchId;

				gameTouch.startTouch = gameTouch.lastTouch = touchPosition;
				gameTouch.deltaMove = new Vector2(0f, 0f);
				gameTouch.phase = TouchPhase.Began;	
				gameTouch.updated = true;	
				gameTouch.startTouchTime = Time.realtimeSinceStartup;
				gameTouch.isJoystic = false;
				break;
			}
		}
	}

	/// <summary>
	/// deltaMove is measured from the start point, not from the previous frame. An unknown id
	/// claims a free slot as Began, so a touch whose began event was missed still gets started.
	/// </summary>
	public void TouchMoved(int touchId, Vector2 touchPosition)
	{
		bool find = false;
		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			GameTouch gameTouch = m_GameTouches[i];
			if (gameTouch.touchId == touchId)
			{
				Vector2 dir = touchPosition;
				gameTouch.deltaMove = dir - gameTouch.startTouch; 
				gameTouch.updated = true;

				gameTouch.phase = TouchPhase.Moved;	
				find = true;		

				gameTouch.lastTouch = dir;
				break;
			}		
		}

		if (!find)
		{
			for (int i = 0; i < m_GameTouches.Length; ++i)
			{
				GameTouch gameTouch = m_GameTouches[i];
				if (gameTouch.touchId == m_CustomTouchId)
				{
					gameTouch.touchId = touchId;

					gameTouch.startTouch = gameTouch.lastTouch = touchPosition;
					gameTouch.deltaMove = new Vector2(0f, 0f);
					gameTouch.phase = TouchPhase.Began;	
					gameTouch.updated = true;	
					
					gameTouch.startTouchTime = Time.realtimeSinceStartup;
					gameTouch.isJoystic = false;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only marks the slot; Update forwards the end and frees the slot.
	/// </summary>
	public void TouchEnded(int touchId, Vector2 touchPosition)
	{
		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			GameTouch gameTouch = m_GameTouches[i];
			if (gameTouch.touchId == touchId)
			{
				gameTouch.phase = TouchPhase.Ended;
				gameTouch.updated = true;
				break;
			}
		}
	}

	/// <summary>
	/// Marking every held slot as not updated first, then as Ended if no touch reported it, ends
	/// touches that vanish without an Ended or Canceled phase.
	/// </summary>
	private void UpdateTouches()
	{
		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			if (m_GameTouches[i].touchId != m_CustomTouchId)
			{
				m_GameTouches[i].updated = false;
			}
		}

		int touchCount = Input.touchCount;
		for (int i = 0; i < touchCount; ++i)
		{
			Touch t = Input.GetTouch(i);
			switch(t.phase)
			{
				case TouchPhase.Began:
					TouchBegan(t.fingerId, t.position);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					TouchMoved(t.fingerId, t.position);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					TouchEnded(t.fingerId, t.position);
					break;
			}
		}

		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			if (m_GameTouches[i].touchId != m_CustomTouchId && !m_GameTouches[i].updated)
			{
				m_GameTouches[i].phase = TouchPhase.Ended;
			}
		}
	}

	/// <summary>
	/// Ends and clears the mouse touch if it is held, then ends all real touches, so GameGestures
	/// keeps no slots after disabling.
	/// </summary>
	private void	OnDisable()
	{
		if (m_TapCharged)
		{
			GameGestures.m_Instance.TouchEnded(1, m_JoysticMove.m_LastPoint);
			GameGestures.m_Instance.ClearTouch(1, true);
			m_TapCharged = false;
		}

		RemoveGestures();
	}

	public void		SetGesturesActive(bool active)
	{
		if (m_GesturesActive != active)
		{
			m_GesturesActive = active;

			if (!m_GesturesActive)
			{
				RemoveGestures();
			}
		}
	}

	private void	RemoveGestures()
	{
		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			GameTouch gameTouch = m_GameTouches[i];
			if (gameTouch.touchId != m_CustomTouchId)
			{
				Vector3 touchPosition = gameTouch.lastTouch;
				GameGestures.m_Instance.TouchEnded(gameTouch.touchId, touchPosition);
				GameGestures.m_Instance.ClearTouch(gameTouch.touchId, true);
				gameTouch.touchId = m_CustomTouchId;
			}
		}

		// The mouse touch id 1 is ended and cleared every time, whether or not the button is held.
		GameGestures.m_Instance.TouchEnded(1, m_JoysticMove.m_LastPoint);
		GameGestures.m_Instance.ClearTouch(1, true);
	}

	/// <summary>
	/// The mouse is handled before real touches. Forwarding runs in two passes: first began and
	/// moved slots, then ended ones, so a touch that begins and ends in the same frame is started
	/// before it ends.
	/// </summary>
	private void Update()
	{
		if (!m_GesturesActive)
			return;

		if (Input.GetMouseButton(0))
		{
			if (m_TapCharged)
			{
				// The mouse position is forwarded only after it moves more than
				// c_MinimumPixelsToMove, which keeps near-duplicate points out of the stroke.
				if (Vector3.Distance(m_JoysticMove.m_LastPoint, Input.mousePosition) > c_MinimumPixelsToMove)
				{
					m_JoysticMove.m_LastPoint = Input.mousePosition;
					GameGestures.m_Instance.TouchMoved(1, m_JoysticMove.m_LastPoint);
				}
			}
			else
			{
				m_TapCharged = true;
				m_JoysticMove.m_LastPoint = Input.mousePosition;
				GameGestures.m_Instance.TouchBegan(1, m_JoysticMove.m_LastPoint);
			}
		}
		else
		{
			if (m_TapCharged)
			{
				GameGestures.m_Instance.TouchEnded(1, m_JoysticMove.m_LastPoint);
				var recognizedGesture = GameGestures.m_Instance.GetGesture(1);
				bool clear = true;
				if (recognizedGesture != null)
				{
					clear = OnCheckGesture(recognizedGesture);
				}
				GameGestures.m_Instance.ClearTouch(1, clear);
				m_TapCharged = false;
			}
		}

		UpdateTouches();

		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			GameTouch gameTouch = m_GameTouches[i];
			if (gameTouch.touchId != m_CustomTouchId && !gameTouch.isJoystic)
			{
				switch (gameTouch.phase)
				{
					case TouchPhase.Began:
						GameGestures.m_Instance.TouchBegan(gameTouch.touchId, gameTouch.startTouch);
						gameTouch.m_LastPoint = gameTouch.lastTouch;
						break;

					case TouchPhase.Moved:
					// The same one-pixel threshold applies to real touches, measured from the last
					// forwarded point.
					if (Vector3.Distance(gameTouch.m_LastPoint, gameTouch.lastTouch) > 1f)
					{
						gameTouch.m_LastPoint = gameTouch.lastTouch;
						GameGestures.m_Instance.TouchMoved(gameTouch.touchId, gameTouch.lastTouch);
					}
						break;

					case TouchPhase.Ended:
					case TouchPhase.Canceled:
					case TouchPhase.Stationary:
						break;
				}						
			}
		}

		// Each ended slot is freed here even when it is a joystick slot, which is never forwarded.
		for (int i = 0; i < m_GameTouches.Length; ++i)
		{
			GameTouch gameTouch = m_GameTouches[i];
			if (gameTouch.touchId != m_CustomTouchId && gameTouch.phase == TouchPhase.Ended)
			{
				if (!gameTouch.isJoystic)
				{
					Vector3 touchPosition = gameTouch.lastTouch;
					GameGestures.m_Instance.TouchEnded(gameTouch.touchId, touchPosition);

					var recognizedGesture = GameGestures.m_Instance.GetGesture(gameTouch.touchId);
					bool clear = true;
					if (recognizedGesture != null)
					{
						clear = OnCheckGesture(recognizedGesture);
					}
					GameGestures.m_Instance.ClearTouch(gameTouch.touchId, clear);
				}
				gameTouch.touchId = m_CustomTouchId;
			}
		}
	}

	#region GestureParameter
	/// <summary>
	/// With no callback registered, every gesture is cleared.
	/// </summary>
	private bool		OnCheckGesture(GameGestures.GestureTouch touch)
	{
		if (m_OnGestureClbck != null)
			return m_OnGestureClbck(touch);
		return true;
	}
	#endregion
}
