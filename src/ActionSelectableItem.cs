/*
 * Makes a selectable object show two floating note prefabs and a display icon when it is selected,
 * and raise an action event on repeat selections. Selection from the base class starts a coroutine
 * that waits 0.15 seconds, then builds the notes from cached text arrays and spawns the icon.
 * Deselection destroys all three. Strings passed to setText are cached, so notes created later get
 * the same text. A second selection after the delay has run, with no deselection between, raises
 * OnActionWillTake unless MasterLockAction is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionSelectableItem : SelectableItem
{
    /// <summary>
    /// Static, so setting it suppresses OnActionWillTake on every instance at once.
    /// </summary>
    public static bool MasterLockAction = false;

    public delegate void EmptyDelegate();
    public event EmptyDelegate OnActionWillTake;

    public Transform pt_normalNote;
    private NormalNote _p_normalNote;
    public Transform pt_actionNote;
    private NormalNote _p_actionNote;

    public Renderer renderer;

    public bool canShowNormalNote;
    public bool canShowActionNote;

    [HideInInspector]
    public NormalNote normalNote;
    [HideInInspector]
    public NormalNote actionNote;

    /// <summary>
    /// Cached note strings, sized to the prefab's tm_texts count; they outlive the note instances,
    /// which are destroyed on each deselection.
    /// </summary>
    private string[] _texts;
    private string[] _texts_actionNote;

    /// <summary>
    /// Set when a delayed selection effect runs and cleared on deselection, so it marks the next
    /// selection as a repeat.
    /// </summary>
    private bool _isPreviouslySelected;

    private GameObject genDisplayIcon;

    public string path_normalNote = "prefabs/notes/normalNote";
    public string path_actionNote = "prefabs/notes/actionNote";

    void Awake()
    {
        // Both prefabs are loaded before Start because Start sizes the text arrays from their
        // tm_texts lengths.
        _p_normalNote = (NormalNote)Resources.Load(path_normalNote, typeof(NormalNote));
        _p_actionNote = (NormalNote)Resources.Load(path_actionNote, typeof(NormalNote));

    }

    new void Start()
    {
        // This Start hides the base one, so base.Start is called explicitly to keep the layer
        // change.
        base.Start();

        // setText may already have allocated the array if it ran before Start.
        if (_texts == null)
        {
            _texts = new string[_p_normalNote.tm_texts.Length];
        }

        if (_texts_actionNote == null)
        {
            _texts_actionNote = new string[_p_actionNote.tm_texts.Length];
        }

    }

    protected override void OnSelected()
    {
        // Started by name so stopShowSelectedEffect can stop it with the same string.
        StartCoroutine("waitToShowSelectedEffect");
    }

    IEnumerator waitToShowSelectedEffect()
    {
        yield return new WaitForSeconds(.15f);
        // Checked again after the delay, so an item deselected within 0.15 seconds shows nothing.
        if (isSelected)
        {
            showActionNote(true);
            showNormalNote(true);
            // Example: the first selection reads false and stores true, so no event fires; a
            // second setSelected(true) before any deselection reads true and fires the event,
            // after the notes are shown.
            bool isPreviouslySelected = _isPreviouslySelected;
            _isPreviouslySelected = true;
            if (isPreviouslySelected && !MasterLockAction)
            {
                if (OnActionWillTake != null)
                    OnActionWillTake();
            }
            createDisplayIcon();
        }
    }

    public void createDisplayIcon()
    {
        if (gameObject.active)
        {
            // Keeps a single icon per item when the effect runs more than once.
            if (genDisplayIcon != null)
                return;
            genDisplayIcon = (GameObject)GameObject.Instantiate(SelectionSystem.getDisplayIcon());
            genDisplayIcon.transform.parent = gameObject.transform;
            genDisplayIcon.transform.localPosition = Vector3.zero;
        }
    }

    protected override void OnDeselected()
    {
        // The pending coroutine is not stopped here; its isSelected check prevents a late show.
        if (normalNote != null)
        {
            Destroy(normalNote.gameObject);
        }

        if (actionNote != null)
        {
            Destroy(actionNote.gameObject);
        }

        destroyDisplayIcon();
        // Resetting here makes the next selection count as a first one again.
        _isPreviouslySelected = false;
    }

    void destroyDisplayIcon()
    {
        // The field is not cleared; once Unity finishes the destruction the object compares equal
        // to null, which lets createDisplayIcon spawn a fresh icon.
        if (genDisplayIcon != null)
            Destroy(genDisplayIcon);
    }

    public void stopShowSelectedEffect()
    {
        // Cancels a pending delayed effect and removes the icon, but leaves the notes and
        // isSelected unchanged.
        StopCoroutine("waitToShowSelectedEffect");
        destroyDisplayIcon();
    }

    public void setText(int index, string s)
    {
        setText(index, s, true);
    }

    public void setText(int index, string s, bool wordWrap)
    {
        // index must be below the prefab's tm_texts length. When a note is visible, every cached
        // line is pushed again, so the wrap flag applies to all lines, not only the changed one.
        if (_texts == null)
        {
            _texts = new string[_p_normalNote.tm_texts.Length];
        }
        _texts[index] = s;


        if (normalNote)
        {
            for (int i = 0; i < _texts.Length; i++)
            {
                normalNote.setText(i, _texts[i], wordWrap);
            }
        }
    }

    public void setText_actionNote(int index, string s)
    {
        if (_texts_actionNote == null)
        {
            _texts_actionNote = new string[_p_actionNote.tm_texts.Length];
        }
        _texts_actionNote[index] = s;


        if (actionNote)
        {
            for (int i = 0; i < _texts_actionNote.Length; i++)
            {
                actionNote.setText(i, _texts_actionNote[i]);
            }
        }
    }

    public void setActionNoteShowable(bool b)
    {
        // Disabling also destroys a visible note; enabling shows nothing until the next
        // showActionNote(true).
        canShowActionNote = b;
        if (!b)
        {
            showActionNote(false);
        }
    }

    public void setNormalNoteShowable(bool b)
    {
        canShowNormalNote = b;
        if (!b)
        {
            showNormalNote(false);
        }
    }

    public void showActionNote(bool b)
    {
        if (canShowActionNote)
        {
            if (b)
            {
                if (actionNote == null)
                {
                    // The note is created once and reused while it exists. It is placed at
                    // pt_actionNote's world position and parented to this item so it moves with
                    // it.
                    actionNote = Instantiate(_p_actionNote) as NormalNote;
                    actionNote.transform.parent = transform;
                    actionNote.transform.position = pt_actionNote.position;


                    for (int i = 0; i < _texts_actionNote.Length; i++)
                    {
                        actionNote.setText(i, _texts_actionNote[i]);
                    }
                }

                actionNote.enable(true);
            }
        }
        // This sits outside the canShowActionNote check so a note is still removed after showing
        // is disabled, which setActionNoteShowable relies on.
        if (!b && actionNote)
        {
            Destroy(actionNote.gameObject);
        }
    }

    public void showNormalNote(bool b)
    {
        if (canShowNormalNote)
        {
            if (b)
            {
                if (normalNote == null)
                {
                    normalNote = Instantiate(_p_normalNote) as NormalNote;
                    normalNote.transform.parent = transform;
                    normalNote.transform.position = pt_normalNote.position;

                    for (int i = 0; i < _texts.Length; i++)
                    {
                        normalNote.setText(i, _texts[i]);
                    }
                }

                normalNote.enable(true);
            }
        }
        if (!b && normalNote)
        {
            Destroy(normalNote.gameObject);
        }
    }
}
