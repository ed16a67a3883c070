/*
 * Plays an audio clip once unless sound effects are muted, then succeeds. It uses the agent unit's
 * audio component when there is one, and NGUITools otherwise.
 */
using NodeCanvas;
using NodeCanvas.Actions;
using UnityEngine;

namespace valriren
{


    [Name("Play Sound")]
    [Category("#Siege.Action")]
    public class Action_PlaySound : UnitActionTask
    {
        public AudioClip clip;
        public float volumn = 1f;
        public bool useSkillVolumn = false;

        protected override string info
        {
            get
            {
                return "Play Sound\n" + (clip==null? "None" : clip.name);
            }
        }
        protected override void OnExecute()  	{
            if (clip!=null && !SoundManager.IsSFXMuted())
            {
                if ( agentUnit !=null && agentUnit.audioComponent!=null ){
                    if( useSkillVolumn ){
                        // This overwrites the volumn field itself, so the skill volume also
                        // applies on later runs, even if useSkillVolumn is turned off.
                        volumn = agentUnit.audioComponent.skillVolumn;
                    }
                    agentUnit.audioComponent.PlaySound(clip, volumn, false);
                }else{
                    NGUITools.PlaySound(clip, volumn);
                }


            }
            EndAction(true);

        }

	}
}
