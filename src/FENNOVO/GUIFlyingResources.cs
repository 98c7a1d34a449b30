/*
 * Plays a reward burst: up to six icons of one resource type spring from an anchor in random
 * directions, then home in on their parent's zero anchored position, beside a "+count" label.
 * Awake builds a fixed icon pool, Launch resets it for a burst, and Update steps each icon through
 * waiting, flying, arrived and hidden. When none is waiting or flying, ReturnPrefab is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
public class GUIFlyingResources : FENNOVO.PrefabObjectUI {

	public float m_Delay = 0.2f;
	public float m_InitialSpeed = 100f;
	public float m_InitialPos = 30f;
	public float m_DecelerationTime = 0.5f;
	public Color m_MagicColor;
	public Color m_GemsColor;
	public float m_DirectionalSpeed = 50f;

	private const int MaxCount = 6;
	public GameObject m_Prefab;

	public GameObject m_SparkObject;
	public GameObject m_TextObject;
	public Text m_Text;
	public RectTransform m_ResourcesParent;

	private RectTransform m_TextTrm;
	private Outline m_TextOutLine;
	private Image m_SparkImage;

	private Child[] m_Objects;

	private bool m_Animating;
	private float m_AnimationTime;
	private AudioSource m_Source;

	int Count = MaxCount;

	protected override void Awake()
	{
		base.Awake();

		// Slot 0 reuses the prefab object itself, and slots 1 to 5 are clones placed under
		// m_ResourcesParent.
		m_Objects = new Child[MaxCount];
		Child child = m_Objects[0] = new Child();
		child.m_Object = m_Prefab;
		child.m_Transform = m_Prefab.transform as RectTransform;
		child.m_Image = m_Prefab.GetComponent<Image>();

		for(int i = 1; i < MaxCount; i++)
		{
			GameObject spawned = (GameObject)Instantiate(m_Prefab);
			child = m_Objects[i] = new Child();
			RectTransform trm = spawned.transform as RectTransform;
			child.m_Object = spawned;

			trm.SetParent(m_ResourcesParent);

			child.m_Transform = trm;
			child.m_Image = spawned.GetComponent<Image>();
				
		}

		m_Source = GetComponent<AudioSource>();
		m_SparkImage = m_SparkObject.GetComponent<Image>();
		m_TextTrm = m_TextObject.transform as RectTransform;
		m_TextOutLine = m_Text.GetComponent<Outline>();
	}

	public void Launch(Vector2 anchor, PlayerInfo.ResourceType type,int count)
	{
		// Caps the icons at the pool size; a count of zero or less launches none, so the first
		// Update finds nothing active and ends at once.
		Count = Mathf.Min(count, MaxCount);

		for(int i = 0; i < Count; i++)
		{
			Child child = m_Objects[i];
			child.m_SpeedDeceleration = 1f;

			float rnd = Random.value * Mathf.PI * 2f;

			Vector2 rndVelocity = new Vector2(Mathf.Sin(rnd), -Mathf.Cos(rnd));
			child.m_InitialVelocity = rndVelocity * m_InitialSpeed;
			child.m_Transform.anchoredPosition = anchor + rndVelocity * m_InitialPos;

			child.m_DirectionalSpeed = 0f;
			child.m_Status = ChildStatus.Waiting;

			if(type == PlayerInfo.ResourceType.EventPoint)
			{
				child.m_Image.sprite = WinOneEvent.m_EventIconSprite==null?
					IxvotraWorld.Utilities.ScriptableObjectSingleton<ResourceIconDataBase>.Instance.GetResourceIcon(type):WinOneEvent.m_EventIconSprite;
			}
			else
			{
				child.m_Image.sprite = IxvotraWorld.Utilities.ScriptableObjectSingleton<ResourceIconDataBase>.Instance.GetResourceIcon(type);
			}
		}

		// Every pooled icon starts hidden, including unused ones from a larger earlier burst;
		// Update activates each in turn.
		for(int i = 0; i < m_Objects.Length; i++)
		{
			m_Objects[i].m_Object.SetActive(false);
		}

		// Shows the full count, so a reward of 20 reads "+20" even though only six icons fly.
		m_Text.text = string.Format("+{0}", count);

		switch(type)
		{
		case PlayerInfo.ResourceType.Magic:
			m_SparkImage.color = m_MagicColor;
			m_TextOutLine.effectColor = m_MagicColor;
			break;
		case PlayerInfo.ResourceType.Gems:
			m_SparkImage.color = m_GemsColor;
			m_TextOutLine.effectColor = m_GemsColor;
			break;
		default:
			m_SparkImage.color = Color.white;
			m_TextOutLine.effectColor = Color.black;
			break;
		}

		m_Animating = true;
		m_AnimationTime = 0f;
		m_Source.Play();

		m_SparkObject.SetActive(false);
		m_TextTrm.anchoredPosition = anchor;
		m_TextObject.SetActive(true);
	}

	void Update()
	{
		if(!m_Animating)
			return;

		Child child;

		float deltaTime = Time.deltaTime;
		float decerationDelta = deltaTime / m_DecelerationTime;

		m_AnimationTime += deltaTime;
		bool active = false;

		for(int i = 0; i < Count; i++)
		{
			child = m_Objects[i];

			switch(child.m_Status)
			{
			case ChildStatus.Waiting:
				// Staggered release: with m_Delay 0.2, icon 3 starts flying once 0.6 seconds have
				// passed since Launch.
				if(m_AnimationTime >= (i*m_Delay))
				{
					child.m_Object.SetActive(true);
					child.m_Status = ChildStatus.Flying;
				}

				active = true;
				break;
			case ChildStatus.Flying:

				// Falls from 1 to 0 over m_DecelerationTime seconds, fading the random initial
				// velocity out and the homing pull in.
				child.m_SpeedDeceleration -= decerationDelta;

				Vector2 towards = -child.m_Transform.anchoredPosition;
				float magn = towards.magnitude;

				// Grows by m_DirectionalSpeed per second and is applied as a per-frame step: with
				// 50, after one second of flight the icon moves 50 units per frame.
				child.m_DirectionalSpeed += m_DirectionalSpeed * deltaTime;

				// Snaps to the target once it is within one step, so the icon never overshoots.
				if(magn <= child.m_DirectionalSpeed)
				{
					child.m_Status = ChildStatus.Arrived;

					child.m_Transform.anchoredPosition = PrefabManager.Vector2Zero;

					m_SparkObject.SetActive(true);
				}
				else
				{
					Vector2 add;

					if(child.m_SpeedDeceleration > 0f)
					{
						add = towards * ((child.m_DirectionalSpeed / magn) * (1f - child.m_SpeedDeceleration));
						add = add + child.m_InitialVelocity * (child.m_SpeedDeceleration * deltaTime);
					}
					else
					{
						add = towards * (child.m_DirectionalSpeed / magn);
					}

					child.m_Transform.anchoredPosition += add;
				}

				active = true;
				break;
			// An arrived icon is hidden on the next frame and does not count as active, and the
			// spark goes off with it.
			case ChildStatus.Arrived:
				child.m_Object.SetActive(false);
				child.m_Status = ChildStatus.Hidden;
				m_SparkObject.SetActive(false);
				break;
			}
		}

		if(!active)
		{
			m_Animating = active;
			m_TextObject.SetActive(false);

			ReturnPrefab();
		}
	}

	enum ChildStatus
	{
		Waiting,
		Flying,
		Arrived,
		Hidden
	}

	class Child
	{
		public GameObject m_Object;
		public RectTransform m_Transform;
		public Image m_Image;
		public Vector2 m_InitialVelocity;
		public float m_SpeedDeceleration;
		public float m_DirectionalSpeed;
		public ChildStatus m_Status;
	}
}
}
