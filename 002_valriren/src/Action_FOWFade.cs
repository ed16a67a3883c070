/*
 * Fades the fog-of-war explored color toward white or black over several frames. The FOWEffect is
 * found lazily on the first camera that carries one. Each update then moves a gray value toward
 * the target and writes it back as the explored color.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

[NodeCanvas.Name( "Fog Of War Fade" )]
[NodeCanvas.Category( "#Siege.Action" )]
public class Action_FOWFade : ActionTask
{

	private FOWEffect 			m_effect		= null;

	private float				m_fStartValue	= 0.0f;
	private float				m_fTargetValue	= 0.0f;
	private float				m_fCurrentValue	= 0.0f;

	public bool					m_bShowFade		= true;
	private Color				m_currentColor	= Color.white;

	protected override string OnInit()
	{
		initEffect( );
		
		return null;
	}

	private void initEffect()
	{
		if( null != m_effect )
		{
			return;
		}
		
		for( int i = 0; i < Camera.allCameras.Length; ++i )
		{
			m_effect = Camera.allCameras[i].gameObject.GetComponent<FOWEffect>( );
			
			if( null != m_effect )
			{
				return;
			}
		}
	}

	protected override void OnExecute()
	{
		initEffect( );

		// With no camera carrying the effect, the action succeeds at once instead of blocking the
		// tree.
		if( null == m_effect )
		{
			EndAction(true);
			return;
		}

		// The fade starts from the current explored color's grayscale, so a new run continues from
		// wherever the last fade stopped.
		m_fStartValue = m_effect.exploredColor.grayscale;		
		m_fCurrentValue = m_fStartValue;
		
		m_fTargetValue = ( m_bShowFade ? 1.0f : 0.0f );
	}

	protected override void OnUpdate()
	{	
		float deltaValue = m_fTargetValue - m_fCurrentValue;
		float deltaValueAbs = Mathf.Abs( deltaValue );

		// The value moves by one unit per second, since the direction term is only +1 or -1.
		// Within 0.07 of the target it snaps: for example, 0.95 heading for 1 ends at once.
		if( 0.07f > deltaValueAbs )
		{
			m_fCurrentValue = m_fTargetValue;
			actionValue();
			EndAction(true);
			return;
		}
		else
		{
			m_fCurrentValue += ( deltaValue / deltaValueAbs ) * PvpTime.deltaTime;
			actionValue();
		}
	}

	private void actionValue()
	{
		// Only r, g and b are written, and alpha keeps the value from Color.white, so the explored
		// color always ends up opaque.
		m_currentColor.r = m_fCurrentValue;
		m_currentColor.g = m_fCurrentValue;
		m_currentColor.b = m_fCurrentValue;
	
		m_effect.exploredColor = m_currentColor;
	}

	protected override void OnStop() {}
}
