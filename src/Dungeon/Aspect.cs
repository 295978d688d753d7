/*
 * Holds the game data for status aspects, tracks an aspect while it is running on something, and
 * keeps a running total of trait and resistance values. `LoadInfo` fills a static table from asset
 * files. `GetInfo` reads that table, so `LoadInfo` must run first. `AspectOngoing` takes one
 * info's ongoing data, builds trait display entries, starts a looping effect and counts ticks
 * through `IsComplete`. `TuneAttributes` adds that aspect's trait and resistance amounts into an
 * `Attributes`, which keeps one integer for each enum value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {

/// <summary>
/// Pairs an aspect kind with a signed amount. `Attributes.TuneResist` adds the amount to that
/// kind's resistance.
/// </summary>
[Serializable] public struct AspectTune
{
	public AspectTune( AspectInfo.Kind aspect, int tune )
	{
		m_aspect = aspect;
		m_tune = tune;
	}
	public AspectInfo.Kind	aspect	{ get { return m_aspect; } }
	public int		tune	{ get { return m_tune; } }
	[SerializeField] AspectInfo.Kind	m_aspect;
	[SerializeField] int			m_tune;
}

[Serializable] public class AspectOngoingData
{
	/// <summary>
	/// A duration of zero or less means not ongoing. In that case `AspectInfo.ongoingData` returns
	/// null instead of this object.
	/// </summary>
	public bool	isOngoing		{ get { return m_duration > 0; } }
	public int	duration		{ get { return m_duration; } }
	public List<TraitTune>	tunes		{ get { return m_tunes; } }
	public List<AspectTune>	resists		{ get { return m_resists; } }
	public int	damage			{ get { return m_damage; } }
	/// <summary>
	/// The spacing between damage ticks. `IsComplete` deals damage only on ticks that are a
	/// multiple of this value.
	/// </summary>
	public int	interval		{ get { return m_interval; } }
	public bool	noMove			{ get { return m_noMove; } }
	public bool	forceMove		{ get { return m_forceMove; } }
	public bool	noAssault		{ get { return m_noAssault; } }
	public EffectAnim	effect		{ get { return m_effect; } }
	[SerializeField] int			m_duration;
	[SerializeField] List<TraitTune>	m_tunes;
	[SerializeField] List<AspectTune>	m_resists;
	[SerializeField] int			m_damage;
	[SerializeField] int			m_interval;
	[SerializeField] bool			m_noMove;
	[SerializeField] bool			m_forceMove;
	[SerializeField] bool			m_noAssault;
	[SerializeField] EffectAnim		m_effect;
}

public class AspectInfo : ScriptableObject
{
	public enum	Kind
	{
		NONE = 0,
		POISON,
		FIRE,
		FROST,
		SHOCK,
		FORCE,
		HEALTH,
		ACID,
		ROT,
		LIGHT,
		SHIELD_1,
		RESTRAIN_1,
		STUN_1,
		TAUNT_1,
		BLOCK_1,
		TANGLE_1,
		STUN_2,
		STUN_3,
		TAUNT_2,
		RESTRAIN_2,
		SHIELD_2,
		SHIELD_3,
		BLOCK_2,
		LACERATE_1,
		LACERATE_2,
		BLOCK_3,
		TANGLE_2,
		RESTRAIN_3,
		SHIELD_4,
	}

	public const string		RESOURCE_FOLDER = "Dungeon/Aspects";
	/// <summary>
	/// Keyed by kind and filled only by `LoadInfo`. `GetInfo` looks kinds up here.
	/// </summary>
	private static Dictionary<Kind, AspectInfo>	s_data = new Dictionary<Kind, AspectInfo>();

	public Kind	kind			{ get { return m_kind; } }
	public string	label			{ get { return m_label; } }
	public bool	magic			{ get { return m_magic; } }
	public Sprite	iconSprite		{ get { return m_iconSprite; } }
	public float	textOffsetY		{ get { return m_textOffsetY; } }

	// Setup info
	[SerializeField] [Header("Setup")] Kind		m_kind;
	[SerializeField] string		m_label;
	[SerializeField] bool		m_magic;
	[SerializeField] Sprite		m_iconSprite;
	[SerializeField] float		m_textOffsetY;

	// Status
	public bool	isOngoing		{ get { return m_ongoingData.isOngoing; } }
	/// <summary>
	/// Returns null when the duration is not positive. `AspectOngoing`'s constructor reads this
	/// value's fields, so it needs an info whose duration is above zero.
	/// </summary>
	public AspectOngoingData	ongoingData	{ get { return isOngoing ? m_ongoingData : null; } }
	[SerializeField] [Header("Ongoing")] AspectOngoingData	m_ongoingData;

	/// <summary>
	/// Loads every `AspectInfo` asset under the resource folder. Assets whose kind is `NONE` are
	/// logged and skipped. A later asset with a kind already seen is logged and dropped, so the
	/// first one wins. The table is not cleared first, so a second call logs every asset as a
	/// duplicate.
	/// </summary>
	public static void	LoadInfo()
	{
		AspectInfo[]	infoList = Resources.LoadAll<AspectInfo>( RESOURCE_FOLDER );
		foreach ( AspectInfo info in infoList )
		{
			if ( info.kind == Kind.NONE )
			{
				Debug.LogError( "Aspect kind NONE" );
				continue;
			}
			if ( !s_data.ContainsKey( info.kind ) )
				s_data.Add( info.kind, info );
			else
				Debug.LogError( "Duplicate aspect: " + info.kind );
		}
		// After loading, each enum value other than `NONE` with no asset is logged as missing, so
		// gaps show up at startup instead of at the first lookup.
		foreach ( Kind xiK in System.Enum.GetValues( typeof(Kind) ) )
		{
			if ( xiK == Kind.NONE )
				continue;
			if ( !s_data.ContainsKey( xiK ) )
				Debug.LogError( "Missing aspect: " + xiK );
		}
	}
	/// <summary>
	/// `NONE` returns null quietly. Any other unregistered kind is logged before null is returned.
	/// </summary>
	public static AspectInfo	GetInfo( Kind kind )
	{
		if ( kind == Kind.NONE )
			return null;
		if ( s_data.ContainsKey( kind ) )
			return s_data[ kind ];
		Debug.LogError( "No aspect: " + kind );
		return null;
	}
}

public class AspectOngoing
{
	public AspectInfo.Kind	aspect		{ get { return m_aspect; } }
	public Sprite		aspectIcon	{ get { return m_aspectIcon; } }
	public IEnumerable<Data>	traits		{ get { return m_traits; } }
	const string	ASPECT_EFFECT_LAYER = "Drop";
	const int	ASPECT_EFFECT_ORDER = 50;

	public int	damage			{ get { return m_aspectOngoing.damage; } }
	public bool	noMove			{ get { return m_aspectOngoing.noMove; } }
	public bool	forceMove		{ get { return m_aspectOngoing.forceMove; } }
	public bool	noAssault		{ get { return m_aspectOngoing.noAssault; } }

	public struct	Data
	{
		public Data( TraitInfo.Kind trait, UnityEngine.Color color, int tune ) { m_trait = trait; m_color = color; m_tune = tune; }
		public TraitInfo.Kind	trait		{ get { return m_trait; } }
		public UnityEngine.Color traitColor	{ get { return m_color; } }
		public int		traitTune	{ get { return m_tune; } }
		public TraitInfo.Kind	m_trait;
		public UnityEngine.Color m_color;
		public int		m_tune;
	};

	/// <summary>
	/// Makes one `Data` entry per trait tune, using the trait's color from `TraitInfo`. The effect
	/// is created under the render parent only when it loops. An effect that does not loop is
	/// logged and left out, so `m_effect` stays null.
	/// </summary>
	public AspectOngoing( QuareVia.ContainerCache renderParent, AspectInfo info )
	{
		m_aspect = info.kind;
		m_aspectIcon = info.iconSprite;
		m_aspectOngoing = info.ongoingData;
		foreach ( TraitTune xiTT in m_aspectOngoing.tunes )
		{
			TraitInfo ti = TraitInfo.GetInfo( xiTT.trait );
			m_traits.Add( new Data( ti.kind, ti.color, xiTT.tune ) );
		}
		if ( m_aspectOngoing.effect != null && m_aspectOngoing.effect.HasLoop() )
			m_effect = EffectAnim.Create( QuareVia.Int2.ZERO, m_aspectOngoing.effect, ASPECT_EFFECT_LAYER, ASPECT_EFFECT_ORDER, renderParent.self.transform );
		else if ( m_aspectOngoing.effect != null )
			Debug.LogError( "Ongoing effent not looping: " + m_aspectOngoing.effect.name );
		// Starts at -1 so the first `IsComplete` call counts as tick 0. That call deals no damage,
		// and an aspect with a duration of 3 completes on the fourth call.
		m_tick = -1;
	}

	public void	Release()
	{
		if ( m_effect != null )
			EffectAnim.Release( ref m_effect );
	}

	/// <summary>
	/// Resetting to 0 makes the next `IsComplete` call tick 1. The aspect then ends one call sooner
	/// than a fresh one, and a duration of 3 completes on the third call.
	/// </summary>
	public void	RestartIntervals()
	{
		m_tick = 0;
	}

	public bool	IsComplete( out int damage )
	{
		// The tick counter goes up on every call. Example: with damage 5 and interval 2, tick 2
		// yields 5 times `hitPointScale`, and ticks 1 and 3 yield 0.
		bool complete = ++m_tick >= m_aspectOngoing.duration;
		if ( m_aspectOngoing.damage > 0 && m_tick > 0 && m_tick % m_aspectOngoing.interval == 0 )
			damage = m_aspectOngoing.damage * Master.instance.hitPointScale;
		else
			damage = 0;
		// Frees the looping effect as soon as the aspect ends, so a caller that drops the object
		// after completion leaves no effect behind.
		if ( complete )
			Release();
		return complete;
	}

	/// <summary>
	/// Only adds amounts. No method here takes them away, so removing an aspect's effect means
	/// rebuilding or clearing the `Attributes`.
	/// </summary>
	public void	TuneAttributes( Attributes attributes )
	{
		attributes.TuneTraits( m_aspectOngoing.tunes );
		attributes.TuneResists( m_aspectOngoing.resists );
	}

	AspectInfo.Kind		m_aspect;
	Sprite			m_aspectIcon;
	AspectOngoingData	m_aspectOngoing;
	List<Data>		m_traits = new List<Data>();
	EffectAnim		m_effect;
	int			m_tick;
}

public class Attributes
{
	/// <summary>
	/// `Clear` adds one entry per enum value, including `NONE`, so `GetTrait`, `GetResist` and the
	/// `+=` updates can index any defined kind without a missing-key error.
	/// </summary>
	Dictionary<TraitInfo.Kind, int>	m_traits = new Dictionary<TraitInfo.Kind, int>();
	Dictionary<AspectInfo.Kind, int>	m_resists = new Dictionary<AspectInfo.Kind, int>();

	public Attributes()
	{
		Clear();
	}

	/// <summary>
	/// Zeroing every entry and then adding the other object's values gives an independent copy of
	/// its totals.
	/// </summary>
	public Attributes( Attributes attributes )
	{
		Clear();
		TuneAttributes( attributes );
	}

	void	_ForceCompile()
	{
		var lstT = new List<TraitTune>();
		lstT.Clear();
		var lstA = new List<AspectTune>();
		lstA.Clear();
	}

	public void	Clear()
	{
		m_traits.Clear();
		foreach ( TraitInfo.Kind xiK in System.Enum.GetValues( typeof(TraitInfo.Kind) ) )
			m_traits.Add( xiK, 0 );
		m_resists.Clear();
		foreach ( AspectInfo.Kind xiK in System.Enum.GetValues( typeof(AspectInfo.Kind) ) )
			m_resists.Add( xiK, 0 );
	}

	public int	GetTrait( TraitInfo.Kind trait )
	{
		return m_traits[ trait ];
	}

	/// <summary>
	/// Always returns true. The amount may be negative and lowers the total.
	/// </summary>
	public bool	TuneTrait( TraitTune tune )
	{
		m_traits[ tune.trait ] += tune.tune;
		return true;
	}

	public void	TuneTraits( IEnumerable<TraitTune> tunes )
	{
		foreach ( TraitTune xxTT in tunes )
			TuneTrait( xxTT );
	}

	public int	GetResist( AspectInfo.Kind aspect )
	{
		return m_resists[ aspect ];
	}

	public bool	TuneResist( AspectTune tune )
	{
		m_resists[ tune.aspect ] += tune.tune;
		return true;
	}

	public void	TuneResists( IEnumerable<AspectTune> tunes )
	{
		foreach ( AspectTune xxTT in tunes )
			TuneResist( xxTT );
	}

	/// <summary>
	/// Adds every trait and resistance of `tune` into this object, kind by kind, so several sources
	/// can be summed into one total.
	/// </summary>
	public void	TuneAttributes( Attributes tune )
	{
		foreach ( TraitInfo.Kind xiK in System.Enum.GetValues( typeof(TraitInfo.Kind) ) )
			m_traits[ xiK ] += tune.GetTrait( xiK );
		foreach ( AspectInfo.Kind xiK in System.Enum.GetValues( typeof(AspectInfo.Kind) ) )
			m_resists[ xiK ] += tune.GetResist( xiK );
	}
}

}
