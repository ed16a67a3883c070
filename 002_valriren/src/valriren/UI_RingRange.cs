/*
 * Drives a range ring's material and size from code. The range setter writes the shader's _range
 * and scales the object so that a range of 50 gives unit scale, for example 100 gives scale 2.
 * Colour and rotation speed go to shader properties.
 */
using UnityEngine ;

namespace valriren
{
	public class UI_RingRange : MonoBehaviour
	{
        private const float RANGE_FACTOR = 50f ;
        
		public MeshRenderer	m_rangeMeshRenderer ;

		private void Awake()
		{
		}

		private void Start()
		{
		}

		private void OnDestroy()
		{
		}

		public float range
		{
			set
			{
                // Without an assigned renderer, the range is ignored entirely.
                if ( m_rangeMeshRenderer )
                {
                    m_rangeMeshRenderer.material.SetFloat( "_range", value ) ;
                    transform.localScale = Vector3.one * value / RANGE_FACTOR ;
                }
			}
		}

		public Color color
		{
			set
			{
				m_rangeMeshRenderer.material.SetColor( "_Color", value ) ;
			}
		}

		public float rotationSpeed
		{
			set
			{
				m_rangeMeshRenderer.material.SetFloat( "_rotationspeed", value ) ;
			}
		}

		public static UI_RingRange Create()
		{
			return UtilGO.Load<UI_RingRange>( "UI/Common/RingRange" ) ;
		}
	}
}
