/*
 * Runs an assigned graph as an action and ends the action when that graph reports it has finished.
 * A missing graph fails the action at once. The finish callback succeeds for non-dialogue graphs,
 * and for dialogue trees only when they ended in the Challenge state. stop() halts the graph only
 * when it is a dialogue tree.
 */
#pragma warning disable 219

using UnityEngine;
using NodeCanvas;
using NodeCanvas.DialogueTrees;

namespace NodeCanvas.Actions
{
[Category("#Siege.DeprecatedActions")]
public class StartTree : NodeCanvas.ActionTask 
{
	public Graph	tree;

    public StartTree()
    {

    }

    override protected string OnInit()
    {
        return null;
    }

    void OnDestroy()
    {

    }

    protected override void OnExecute()
    {
		if( tree != null )
        {
            tree.StartGraph( OnGraphFinished );
        }
		else
		{
			this.EndAction(false);
		}

    }

	void OnGraphFinished( )
	{
		UniLog.Log( "StartTree.OnGraphFinished:" + tree.name );

		// The cast through object lets the Graph field be tested against the DialogueTree type so
		// its endState can be read.
		if( (object)tree is DialogueTree )
		{
			DialogueTree	tmpTree = (DialogueTree)(object)tree;

			DialogueTree.EndState	endState = tmpTree.endState;

			if( endState == NodeCanvas.DialogueTrees.DialogueTree.EndState.Challenge )
				this.EndAction(true);
			else
				this.EndAction(false);
		}
		else
		{
        	this.EndAction(true);
		}
	}

    protected override void OnUpdate()
    {

    }

    protected override void OnStop()
    {
        UniLog.Log("StartTree.OnStop");
    }

    protected override void OnPause()
    {

    }

    public void stop()
    {
		if( (object)tree is DialogueTree )
		{
        	UniLog.Log ( "StartTree.stop" );
			tree.StopGraph();
		}
    }
}
}
