/*
 * A lighter selectable that shows a single note and a display icon after a 0.15 second delay, with
 * no action event and no show toggles. The note prefab may fail to load, so note creation and text
 * caching are skipped when it is missing. Deselection destroys the note and, through
 * useDeselectedShader, the icon.
 */
using UnityEngine;
using System.Collections;

public class SimpleSelectableItem : SelectableItem
{
    public Transform pt_normalNote;
    [HideInInspector]
    public NormalNote p_normalNote;
    public Renderer renderer;

    [HideInInspector]
    public NormalNote normalNote;

    private string[] _texts;
    public string path_normalNote = "prefabs/notes/normalNote";
    void Awake()
    {
        p_normalNote = (NormalNote)Resources.Load(path_normalNote, typeof(NormalNote));

    }

    new void Start()
    {
        base.Start();

        // If the prefab failed to load, _texts stays null; later uses check the prefab first.
        if (_texts == null && p_normalNote)
        {
            _texts = new string[p_normalNote.tm_texts.Length];
        }

    }

    protected override void OnSelected()
    {
        StartCoroutine("waitToShowSelectedEffect");
    }

    IEnumerator waitToShowSelectedEffect()
    {
        yield return new WaitForSeconds(.15f);
        // Skipped if the item was deselected during the delay.
        if (isSelected)
        {
            if (p_normalNote)
            {
                if (normalNote == null)
                {
                    normalNote = Instantiate(p_normalNote) as NormalNote;
                    normalNote.transform.parent = transform;
                    normalNote.transform.position = pt_normalNote.position;

                    for (int i = 0; i < _texts.Length; i++)
                    {
                        normalNote.setText(i, _texts[i]);
                    }
                }

                normalNote.enable(true);
            }

            createDisplayIcon();
        }
    }



    protected override void OnDeselected()
    {
        if (normalNote != null)
        {
            Destroy(normalNote.gameObject);
        }

        useDeselectedShader();
    }

    GameObject genDisplayIcon;

    public void createDisplayIcon()
    {
        if (gameObject.active)
        {
            if (genDisplayIcon != null)
                return;
            genDisplayIcon = (GameObject)GameObject.Instantiate(SelectionSystem.getDisplayIcon());
            genDisplayIcon.transform.parent = gameObject.transform;
            genDisplayIcon.transform.localPosition = Vector3.zero;
            // After being centred on the item, the icon's world y is forced to 0, whatever the
            // item's height.
            genDisplayIcon.transform.position = new Vector3(genDisplayIcon.transform.position.x, 0, genDisplayIcon.transform.position.z);

        }
    }

    /// <summary>
    /// Only removes the display icon.
    /// </summary>
    public void useDeselectedShader()
    {
        destroyDisplayIcon();
    }

    void destroyDisplayIcon()
    {
        if (genDisplayIcon != null)
            Destroy(genDisplayIcon);
    }

    public void stopShowSelectedEffect()
    {
        // Stops a pending delayed effect by the name it was started with and removes the icon; a
        // shown note stays.
        StopCoroutine("waitToShowSelectedEffect");
        destroyDisplayIcon();
    }

    public void setText(int index, string s)
    {
        if (_texts == null && p_normalNote)
        {
            _texts = new string[p_normalNote.tm_texts.Length];
        }
        if (_texts != null)
        {
            _texts[index] = s;
        }

        // A note can only exist if the prefab loaded, so _texts is allocated by this point.
        if (normalNote)
        {
            for (int i = 0; i < _texts.Length; i++)
            {
                normalNote.setText(i, _texts[i]);
            }
        }
    }
}
