/*
 * Runs a placeable piece that builds up a count of feathers over time while it touches a tree in
 * an allowed biome and it is not raining, and lets players take them out as dropped items. Its
 * fill state lives on the networked ZDO (level, accumulated seconds and last-update ticks), so
 * every client reads the same values while only the owner advances them. Awake registers two RPCs
 * and starts UpdateTicks every five seconds. Each tick looks for a nearby tree, has the owner turn
 * elapsed time into feathers, and refreshes the visual indicators. Interact sends RPC_Extract,
 * which spawns the feathers, zeroes the level and broadcasts RPC_UpdateEffects so all clients
 * redraw.
 */
using System;
using System.Collections.Generic;
using FeatherCollector.Functions;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace FeatherCollector;

public class FeatherCollector : MonoBehaviour, Hoverable, Interactable
{
	public string m_name;
	
	/// <summary>
	/// Seconds of accumulated time needed per feather; CollectorSetup and the Awake prefix patch
	/// overwrite it from config.
	/// </summary>
	public float m_secPerUnit = 10f;
	/// <summary>
	/// Upper bound for the stored level; IncreaseLevel clamps to it and UpdateEffects uses half of
	/// it as the midpoint.
	/// </summary>
	public int m_maxFeather = 4;

	public Transform m_spawnPoint;

	public ItemDrop m_featherItem;

	public EffectList m_spawnEffect = new EffectList();

	[Header("Texts")]
	public string m_extractText = "$bfc_feathercollector_extract";
	public string m_collectingText = "$bfc_feathercollector_collecting";
	public string m_notConnectedText = "$bfc_feathercollector_notconnected";
	public string m_fullText = "$bfc_feathercollector_isfull";
	public string m_areaText = "$bfc_feathercollector_area";
	public string m_envText = "$bfc_feathercollector_env";

	public GameObject m_enabledObject;
	public GameObject m_notEmpty;
	public GameObject m_half;
	public GameObject m_full;
	
	/// <summary>
	/// Bit mask of allowed biomes; CheckBiome tests it against the current biome with a bitwise
	/// AND.
	/// </summary>
	public Heightmap.Biome			m_biome;
	
	private Collider				m_collider = null!;
	public ZNetView				m_nview = null!;
	private Piece					m_piece = null!;
	private TreeBase?				m_treeBase;
	/// <summary>
	/// Set once a tree is found and never cleared here, so the scan in UpdateTicks stops after the
	/// first hit.
	/// </summary>
	private bool					m_connected;

	public void Awake()
	{
		m_nview = GetComponent<ZNetView>();
		m_collider = GetComponentInChildren<Collider>();
		m_piece = GetComponent<Piece>();
		
		// Without a ZDO the object is not networked, so no state, RPCs or timer are set up.
		if (m_nview.GetZDO() == null)
		{
			return;
		}
		// Seeds the last-update time on first spawn so that the first tick measures from
		// placement.
		if (m_nview.IsOwner() && m_nview.GetZDO().GetLong(ZDOVars.s_lastTime, 0L) == 0L)
		{
			m_nview.GetZDO().Set(ZDOVars.s_lastTime, ZNet.instance.GetTime().Ticks);
		}
		m_nview.Register(nameof(RPC_Extract), RPC_Extract);
		m_nview.Register(nameof(RPC_UpdateEffects), RPC_UpdateEffects);
		
		// A random first delay of 0–2 s spreads out the ticks of many collectors, which then
		// repeat every 5 s.
		InvokeRepeating(nameof(UpdateTicks), Random.Range(0f, 2f), 5f);
	}
	
	public string GetHoverText()
	{
		if (!PrivateArea.CheckAccess(transform.position))
		{
			return Localization.instance.Localize(m_name + "\n$bfc_noaccess");
		}
		
		int level = GetLevel();
		string status = GetStatusText();
		
		string s;
		// The countdown is added only while producing, and TimeLeft itself returns empty for
		// non-owners and when full.
		if (m_treeBase && m_connected && !IsRaining())
		{
			s = m_name + "\n( " + status + ", " + level + " / " + m_maxFeather + " ) " + "<color=orange>" + TimeLeft() + "</color>";
		}
		else
		{
			s = m_name + "\n( " + status + ", " + level + " / " + m_maxFeather + " ) ";
		}
		if (level > 0)
		{
			s = s + "\n[<color=yellow><b>$KEY_Use</b></color>] " + m_extractText;
		}
		return Localization.instance.Localize(s);
	}

	public string GetHoverName()
	{
		return m_name;
	}
	
	public bool Interact(Humanoid character, bool repeat, bool alt)
	{
		if (repeat)
		{
			return false;
		}
		// Returning true when access is denied marks the interaction as handled without
		// extracting.
		if (!PrivateArea.CheckAccess(transform.position, 0f, true))
		{
			return true;
		}
		if (GetLevel() <= 0)
		{
			return false;
		}

		Extract();
		return true;
	}

	/// <summary>
	/// The order sets the priority: full beats rain, rain beats a wrong biome, and a wrong biome
	/// beats a missing tree.
	/// </summary>
	private string GetStatusText()
	{
		if (GetLevel() >= m_maxFeather)
		{
			return m_fullText;
		}
		if (IsRaining())
		{
			return m_envText;
		}
		if (!CheckBiome()) 
		{
			return m_areaText;
		}
		if (!m_treeBase || !m_connected)
		{
			return m_notConnectedText;
		}
		return m_collectingText;
	}
	
	public bool UseItem(Humanoid user, ItemDrop.ItemData item)
	{
		return false;
	}

	public void Extract()
	{
		m_nview.InvokeRPC(nameof(RPC_Extract));
	}

	/// <summary>
	/// InvokeRPC without a target goes to the ZDO owner, so the level is read and reset by that
	/// peer.
	/// </summary>
	public void RPC_Extract(long caller)
	{
		int count = GetLevel();
		if (count <= 0)
		{
			return;
		}
		m_spawnEffect.Create(m_spawnPoint.position, Quaternion.identity, null, 1f, -1);
		
		// Each feather is offset up to 0.5 units sideways and stacked 0.25 units above the last,
		// so the fourth one sits 0.75 higher.
		for (int i = 0; i < count; i++)
		{
			Vector2 vector = Random.insideUnitCircle * 0.5f;
			Vector3 position = m_spawnPoint.position + new Vector3(vector.x, 0.25f * i, vector.y);
			Object.Instantiate(m_featherItem, position, Quaternion.identity);
		}

		ResetLevel();
		// Broadcast so every client refreshes its fill indicators now instead of waiting for its
		// next tick.
		m_nview.InvokeRPC(ZNetView.Everybody, nameof(RPC_UpdateEffects));
	}

	/// <summary>
	/// Returns the seconds since the stored timestamp and stores the current time at once, so each
	/// call uses up the interval. A missing timestamp gives 0, and a clock running backwards is
	/// clamped to 0.
	/// </summary>
	private float GetTimeSinceLastUpdate()
	{
		DateTime lastTime = new DateTime(m_nview.GetZDO().GetLong(ZDOVars.s_lastTime, ZNet.instance.GetTime().Ticks));
		DateTime time = ZNet.instance.GetTime();
		TimeSpan ts = time - lastTime;
		m_nview.GetZDO().Set(ZDOVars.s_lastTime, time.Ticks);
		double total = ts.TotalSeconds;
		if (total < 0.0)
		{
			total = 0.0;
		}
		return (float)total;
	}
	
	public void ResetLevel()
	{
		m_nview.GetZDO().Set(ZDOVars.s_level, 0);
	}
	
	/// <summary>
	/// Clamps to 0..m_maxFeather, so 25 units with a max of 10 stores 10 and the rest is lost.
	/// </summary>
	public void IncreaseLevel(int i)
	{
		int level = GetLevel();
		level += i;
		level = Mathf.Clamp(level, 0, m_maxFeather);
		m_nview.GetZDO().Set(ZDOVars.s_level, level);
	}

	private int GetLevel()
	{
		if (m_nview.GetZDO() != null)
		{
			return m_nview.GetZDO().GetInt(ZDOVars.s_level, 0);
		}
		return 0;
	}

	public void UpdateTicks()
	{
		// Searches only a 0.2-unit sphere, so the collector must touch a tree collider to connect.
		if (CheckBiome() && m_treeBase == null && !m_connected)
		{
			foreach (Collider collider in Physics.OverlapSphere(transform.position, 0.2f))
			{
				TreeBase treeBase = collider.GetComponentInParent<TreeBase>();
				if (treeBase != null)
				{
					m_treeBase = treeBase;
					m_connected = true;
					break;
				}
			}
		}
		// Only the owner advances time and production, so a single peer writes these ZDO values.
		if (m_nview.IsOwner())
		{
			float timeSinceLastUpdate = GetTimeSinceLastUpdate();
			// Elapsed time is used up before this check, so time spent in rain, when full or
			// without a tree produces nothing.
			if (!IsRaining() && GetLevel() < m_maxFeather && m_treeBase)
			{
				float product = m_nview.GetZDO().GetFloat(ZDOVars.s_product, 0f);
				product += timeSinceLastUpdate;
				// The test is strict, so exactly m_secPerUnit is not yet enough. The remainder is
				// dropped: at 60 s per unit, 130 s gives 2 feathers and the extra 10 s is
				// discarded.
				if (product > m_secPerUnit)
				{
					int feathers = (int)(product / m_secPerUnit);
					IncreaseLevel(feathers);
					product = 0f;
				}
				m_nview.GetZDO().Set(ZDOVars.s_product, product);
			}
		}
		UpdateEffects();
	}
	
	public void RPC_UpdateEffects(long caller)
	{
		UpdateEffects();
	}
	
	public void UpdateEffects()
	{
		int level = GetLevel();
		// Unlike GetStatusText, this ignores the biome and shows the active indicator whenever a
		// tree is set, it is not full and it is not raining.
		bool stat = level < m_maxFeather && m_treeBase && !IsRaining();
		m_enabledObject.SetActive(stat);

		// The checks run in sequence and later ones override earlier ones: with a max of 10,
		// levels 1–5 show notEmpty, 6–9 half and 10 full.
		if (level <= 0)
		{
			m_notEmpty.SetActive(false);
			m_half.SetActive(false);
			m_full.SetActive(false);
		}
		if (level > 0)
		{
			m_notEmpty.SetActive(true);
			m_half.SetActive(false);
			m_full.SetActive(false);
		}
		if (level > m_maxFeather / 2)
		{
			m_notEmpty.SetActive(false);
			m_half.SetActive(true);
			m_full.SetActive(false);
		}
		if (level >= m_maxFeather)
		{
			m_notEmpty.SetActive(false);
			m_half.SetActive(false);
			m_full.SetActive(true);
		}
	}
	private bool CheckBiome()
	{
		return (Heightmap.FindBiome(transform.position) & m_biome) != 0;
	}
	
	private string TimeLeft()
	{
		string result = "";
		if (GetLevel() == m_maxFeather)
		{
			return result;
		}
		if (!m_nview.IsValid())
		{
			return result;
		}
		if (!m_nview.IsOwner())
		{
			return result;
		}

		float currentProduct = m_nview.GetZDO().GetFloat(ZDOVars.s_product, 0f);
		// Seconds until the next feather; for example, 60 − 15.5 truncates to 44 and is shown as (
		// 00:44 ).
		int secondsLeft = (int)(m_secPerUnit - currentProduct);
		int m = Mathf.FloorToInt(secondsLeft / 60);
		int s = Mathf.FloorToInt(secondsLeft % 60);

		result = string.Format("( {0:00}:{1:00} )", m, s);
		return result;
	}
	
	private static bool IsRaining()
	{
		// Environment names treated as rain; while any of them is active, production stops and the
		// countdown is hidden.
		List<string> rainyWeathers = new List<string> { "Rain", "LightRain", "ThunderStorm" };
		return EnvMan.instance.IsEnvironment(rainyWeathers);
	}
}
