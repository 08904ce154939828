/*
 * Keeps a static handle to the live instance so the static Exist property can report whether one
 * is alive. Each frame it does nothing until a protagonist exists. While time is frozen it only
 * checks dialogs; otherwise it runs a step when DoEvery(0.5f) allows one.
 */
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3.EndlessMode
{
    public class EndlesModeBot : MonoBehaviour
    {
	    private static EndlesModeBot _instance;

	    public static bool Exist
	    {
		    // Awake sets the handle and OnDestroy nulls it. A second instance overwrites the
		    // first, and destroying either one clears it.
		    get { return _instance != null; }
	    }
	    ModalDialogsParent _dialogs;

	    private DoRarely _timerDoRarely = new DoRarely();
	    private CheatsWeapon _weapon = new CheatsWeapon();

	    private PlayerUnit _protagonist
	    {
		    get
		    {
			    if (!GameplayController.Present || GameplayController.PlayerController == null)
				    return null;
			    return GameplayController.PlayerController.Protagonist;
		    }
	    }

	    private ModalDialogsParent _modalDialogParent
	    {
		    get
		    {
			    // The find result is cached. A null result is not cached, so the search runs again
			    // on the next access.
			    if (_dialogs == null)
				    _dialogs = Utils.FindObjectOfType<ModalDialogsParent>();
			    return _dialogs;
		    }
	    }

	    private void Awake()
	    {
		    _instance = this;
	    }

	    private void OnDestroy()
	    {
		    _instance = null;
	    }

	    private void Update()
	    {
		    if (_protagonist == null)
			    return;

		    if (Time.timeScale == 0)
		    {
			    CheckDialogs();
			    return;
		    }

		    if (_timerDoRarely.DoEvery(0.5f))
			    ProcessStep();
	    }

	    private void ProcessStep()
	    {
		    if (CheckDialogs())
			    KillEveryOneOrRun();
	    }

	    private bool CheckDialogs()
	    {
		    return true;
	    }

	    private void KillEveryOneOrRun()
	    {

	    }
    }
}
