/*
 * Shows one info popup for a tapped unit. Show places the panel near the touch point and remembers
 * the unit; Update then refreshes its title and content labels every frame until Hide clears the
 * target. The panel is hidden by scaling it to zero and deactivating m_content, and shown by
 * restoring unit scale. Show relies on the camera transform cached in Start.
 */
using UnityEngine;
using valriren;

public class UI_ShowInfo : MonoBehaviour {

        public	GameObject		m_content;

        public	UnityEngine.Vector2			mSize;	

        private	GameObject		mObject;
        public	UILabel			m_contentLabel;
        public  UILabel         m_titleLabel;
        public	Camera			mGUICamera;

        private	Transform		mCacheTrans;
        private	Transform		mCacheUICamTrans;
        
        /// <summary>
        /// Holds the most recently awakened popup; nothing here clears it.
        /// </summary>
        private static UI_ShowInfo mInstance ;

        private valriren.BaseUnit m_unit ;

        public static UI_ShowInfo Instance
        {
            get
            {
                return mInstance ;
            }
        }

        void Awake(){

            mInstance = this ;
            
            mCacheTrans	= this.transform ;
            m_content.SetActive( false ) ;
        }

        void Start(){

            mObject = null ;
            // Zero scale keeps the panel invisible until the first Show.
            mCacheTrans.localScale = Vector3.zero ;

            if( !mGUICamera )
            {
                // Falls back to NGUI's current camera when none is assigned in the inspector.
                mGUICamera	= UICamera.currentCamera ;
            }	
            
            if( mGUICamera )
            {
                mCacheUICamTrans = mGUICamera.transform ;
            }
        }

        void Update(){
		
            if( !mObject ) {
                return ;
            }
            updateInfo();
        }
        /// <summary>
        /// The unit is looked up on o; if o has no BaseUnit, the popup is still shown but
        /// updateInfo leaves the labels unchanged.
        /// </summary>
        public void Show(Vector2 touchPos, GameObject o){
            if (o == null){
                return;
            }
            UpdateTransValue( touchPos ) ;

            mObject = o ;
            m_unit = mObject.GetComponent<valriren.BaseUnit>() ;
        }

        public void Show( Vector2 touchPos, valriren.BaseUnit unit )
        {
            
            if( unit == null )
            {
                return ; 
            }

            UpdateTransValue( touchPos ) ;

            m_unit = unit ;
            mObject = unit.gameObject ;
        }

        private void UpdateTransValue( Vector2 touchPos )
        {
            // The touch is in screen pixels. Its z is the panel-to-camera distance, so
            // ScreenToWorldPoint lands the popup in the panel's own plane.
            Vector3 touchWorldPos = new Vector3( touchPos.x, touchPos.y, mCacheTrans.position.z - mCacheUICamTrans.position.z ) ;
            mCacheTrans.position	=  getPopUIPositionLRTB( mGUICamera , touchWorldPos  ,mSize ); 
            mCacheTrans.localScale = Vector3.one ;

            m_content.SetActive( true ) ;
        }

        public void Hide()
        {
            mObject = null ;
            m_unit = null ;
            mCacheTrans.localScale = Vector3.zero ;
            m_content.SetActive( false ) ;
        }

        void updateInfo(){
            if( !mObject ) {
                return;
            }

            if( m_unit )
            {
                m_titleLabel.text = UtilLocalization.GetDisplayName( m_unit.unitID ) ;
                m_contentLabel.text = UtilGO.DisplayInfo( m_unit ) ;
            }
        }

        /// <summary>
        /// Moves the point by half the popup size toward the screen interior: right if a full width
        /// to the left would pass x = 0, otherwise left; down if a full height upward would pass
        /// Screen.height, otherwise up. Example: touch (50,100) with size (200,80) becomes
        /// (150,140).
        /// </summary>
        static Vector3 getPopUIPositionLRTB(Camera cam, Vector3 touchPos, Vector2 size ){
            if(touchPos.x - size.x < 0 ){
                touchPos.x = touchPos.x + size.x/2;
            }
            else{
                touchPos.x = touchPos.x - size.x/2;
            }
            if(touchPos.y + size.y > Screen.height){
                touchPos.y = touchPos.y - size.y/2;
            }
            else{
                touchPos.y = touchPos.y + size.y/2;
            }
            
            return cam.ScreenToWorldPoint(touchPos);
        } 
      
}
