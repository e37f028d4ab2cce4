/*
 * Animates one character portrait: it crossfades two stacked images on a sprite change, fades the
 * holder out and in around a zoom, slides on and off screen, triggers shakes, and fades out before
 * destroying itself. Each animation runs as a coroutine whose handle is kept, so a repeated
 * request stops the old one, and some first snap to a known end state. Horizontal positions use a
 * 1920-wide reference space, converted by 1920 / Screen.width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterAnimation : MonoBehaviour
{
    public Character character;
    [SerializeField] RectTransform holder;
    CanvasGroup canvasGroup;

    [SerializeField] Image imageA;
    [SerializeField] Image imageB;
    /// <summary>
    /// These hold the animator trigger hashes once Awake has filled them, and shakeChar passes them
    /// to SetTrigger.
    /// </summary>
    int shakeHorizontally = 0;
    int shakeVertically = 0;
    /// <summary>
    /// Target of the most recent animated zoom; an interrupted zoom snaps the holder to this state
    /// before the new one starts.
    /// </summary>
    bool currentZoom = false;

    Animator animator;

    /// <summary>
    /// Handles of running coroutines, kept so a new request of the same kind can stop the old one.
    /// </summary>
    Coroutine tempHideCor;
    Coroutine tempReturnCor;
    Coroutine zoomCor;
    Coroutine changeSpriteCor;

    public float movingSpeed = 3;    
    Vector2 newPosition = Vector2.zero;
    private void Awake()
    {
        animator = GetComponent<Animator>();
        shakeHorizontally = Animator.StringToHash("ShakeHorizontally");
        shakeVertically = Animator.StringToHash("ShakeVertically");
        canvasGroup = holder.GetComponent<CanvasGroup>();
    }
    void Start()
    {
        resize();
        setBase();
    }

    // Update is called once per frame
    void Update()
    {
        if(newPosition == Vector2.zero)
        {
            return;
        }        
    }

    public void resize()
    {
        // The width is fixed at 1920 and the height works out to about 1080 on any screen, e.g.
        // 720 high gives scale 1.5 and 720 × 1.5 = 1080.
        float scale = 1080.0f / Screen.height;
        GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, Screen.height * scale);
    }

    public void hideCharacter()
    {
        // Reparenting with worldPositionStays true keeps the portrait in place on screen while
        // taking it out of its current parent, so if that was the CharacterManager it drops out of
        // that manager's child count.
        transform.SetParent(CharacterManager.instance.tempPanel.transform, true);
        // Stops any sprite, zoom or slide coroutine so none fights the fade-out; imageB is then
        // made fully opaque so the fade starts from full visibility.
        StopAllCoroutines();
        imageA.color = new Color(1f, 1f, 1f, 0f);
        imageB.color = new Color(1f, 1f, 1f, 1f);
        StartCoroutine(fadeOut());
    }

    public void setBase()
    {
        Sprite sprite = (Sprite)Resources.Load("Characters/" + character.name + "/base", typeof(Sprite));
        if(sprite != null)
        {
            GetComponent<Image>().sprite = sprite;
            StartCoroutine(setBaseCoroutine());
        }        
    }

    public void changeSprite(string fileName, float time = 1f)
    {
        Sprite sprite = (Sprite)Resources.Load(fileName, typeof(Sprite));

        // An unknown file falls back to a fixed sprite in the character's folder; if that also
        // fails, the call only logs.
        if(sprite == null)
        {
            Debug.Log("No sprite: " + fileName + " using default");
            sprite = (Sprite)Resources.Load("Characters/" + character.name + "/нейтрал", typeof(Sprite));
        }

        if(sprite == null)
        {
            Debug.Log("NET Character: " + fileName);
            return;
        }

        if(sprite == imageB.sprite)
        {
            return;
        }

        // changeSpriteCor is never cleared, so after the first change this always runs: imageB's
        // sprite is copied to imageA at full alpha, keeping the current picture underneath while
        // the new one fades in.
        if (changeSpriteCor != null)
        {
            StopCoroutine(changeSpriteCor);            
            imageA.sprite = imageB.sprite;
            imageA.color = new Color(1f, 1f, 1f, 1f);
        }

        imageB.color = new Color(1f, 1f, 1f, 0f);
        imageB.sprite = sprite;
        changeSpriteCor = StartCoroutine(changeSpriteCoroutine(time));
    }

    public void shakeChar(int direction = 0)
    {
        switch(direction)
        {
            case 1:
                animator.SetTrigger(shakeVertically);
                break;
            default:
                animator.SetTrigger(shakeHorizontally);
                break;
        }
    }

    public void moveChar(Vector2 newPosition)
    {
        // Places the two named characters at fixed anchored positions; the first is also drawn on
        // top with sorting order 10 and the second is scaled by 1.15. Any other name leaves the
        // transform unchanged.
        if(character.name.Equals("Я"))
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(213, -486);
            GetComponent<Canvas>().overrideSorting = true;
            GetComponent<Canvas>().sortingOrder = 10;
        }
        if(character.name.Equals("Юля"))
        {
            GetComponent<RectTransform>().localScale = new Vector3(1.15f, 1.15f, 1.15f);
            GetComponent<RectTransform>().anchoredPosition = new Vector2(1500, 0);
        }
    }

    public void zoomIn(bool animated = true)
    {
        zoom(true, animated);
    }

    public void zoomOut(bool animated = true)
    {
        zoom(false, animated);
    }

    void zoom(bool zoomIn = true,bool animated = true)
    {
        // Without animation the holder jumps straight to the zoomed state (scale 1.5, shifted down
        // 180) or the normal state (scale 1, origin).
        if(!animated)
        {
            if (zoomIn)
            {
                holder.localScale = new Vector3(1.5f, 1.5f, 1);
                holder.anchoredPosition = new Vector2(0, -180);
            }
            else
            {
                holder.localScale = new Vector3(1f, 1f, 1);
                holder.anchoredPosition = new Vector2(0, 0);
            }
            return;
        }

        // An interrupted zoom is finished at once: alpha goes back to 1 and the holder is set to
        // currentZoom, which still holds the previous target here.
        if (zoomCor != null)
        {
            StopCoroutine(zoomCor);
            holder.GetComponent<CanvasGroup>().alpha = 1;
            if(currentZoom)
            {
                holder.localScale = new Vector3(1.5f, 1.5f, 1);
                holder.anchoredPosition = new Vector2(0, -180);
            }
            else
            {
                holder.localScale = new Vector3(1f, 1f, 1);
                holder.anchoredPosition = new Vector2(0, 0);
            }
        }

        currentZoom = zoomIn;
        character.zoom = currentZoom;
        zoomCor = StartCoroutine(zoomCoroutine(zoomIn));
    }

    public void tempHide()
    {
        if (tempHideCor != null)
        {
            StopCoroutine(tempHideCor);
        }
        if (tempReturnCor != null)
        {
            StopCoroutine(tempReturnCor);
        }
        tempHideCor = StartCoroutine(tempHideCoroutine());
    }

    public void tempReturn()
    {
        if (tempReturnCor != null)
        {
            StopCoroutine(tempReturnCor);
        }
        if (tempHideCor != null)
        {
            StopCoroutine(tempHideCor);
        }
        tempReturnCor = StartCoroutine(tempReturnCoroutine());
    }

    IEnumerator tempHideCoroutine(float time = 1f)
    {
        float multy = 1920f / Screen.width;
        float screenX = (GetComponent<RectTransform>().anchoredPosition.x / multy);

        // Picks the nearer side: e.g. at 1280 px wide multy is 1.5, so anchored x 1500 gives
        // screenX 1000 ≥ 640 and exit x = 1280 × 1.5 + 640 = 2560; a portrait on the left half
        // goes to −640.
        float x = screenX >= Screen.width / 2f ? (Screen.width * multy) + Screen.width / 2f : 0f - Screen.width / 2f;

        Vector2 exitPosition = new Vector2(x, GetComponent<RectTransform>().anchoredPosition.y);

        float startTime = Time.time;
        float t = 0;
        // Runs for time seconds; each frame moves a movingSpeed × deltaTime fraction of the
        // remaining distance, so the slide eases out and need not reach exitPosition.
        while (t < 1)
        {
            t = (Time.time - startTime) / time;
            GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(GetComponent<RectTransform>().anchoredPosition, exitPosition, movingSpeed * Time.deltaTime);
            yield return null;
        }
    }


    IEnumerator tempReturnCoroutine(float time = 1f)
    {
        float x = 0;
        if(character.name.Equals("Я"))
        {
            x = 213;
        }

        if(character.name.Equals("Юля"))
        {
            x = 1500;
        }

        Vector2 returnPosition = new Vector2(x, GetComponent<RectTransform>().anchoredPosition.y);

        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            t = (Time.time - startTime) / time;
            // Lerp clamps t, so on the frame t reaches 1 the portrait sits exactly on
            // returnPosition.
            GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(GetComponent<RectTransform>().anchoredPosition, returnPosition, t);
            yield return null;
        }
    }


    IEnumerator zoomCoroutine(bool zoomIn = true, float time = 1f)
    {
        float startTime = Time.time;

        // Mathf.SmoothStep clamps t, so alpha reaches 0 once time seconds pass and the loop ends;
        // the layout is swapped while the holder is invisible, then faded back in.
        while (canvasGroup.alpha > 0)
        {
            float t = (Time.time - startTime) / time;
            canvasGroup.alpha = Mathf.SmoothStep(1f, 0f, t);
            yield return null;
        }

        if (zoomIn)
        {
            holder.localScale = new Vector3(1.5f, 1.5f, 1);
            holder.anchoredPosition = new Vector2(0, -180);
        }
        else
        {
            holder.localScale = new Vector3(1f, 1f, 1);
            holder.anchoredPosition = new Vector2(0, 0);
        }

        startTime = Time.time;

        while (canvasGroup.alpha < 1)
        {
            float t = (Time.time - startTime) / time;
            canvasGroup.alpha = Mathf.SmoothStep(0f, 1f, t);
            yield return null;
        }
        yield return null;
    }


    IEnumerator changeSpriteCoroutine(float time)    
    {
        float startTime = Time.time;

        // Fades the new sprite in on imageB first, then fades imageA out over another time
        // seconds, so the character is never fully transparent mid-change.
        while (imageB.color.a < 1)
        {
            float t = (Time.time - startTime) / time;
            imageB.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
        startTime = Time.time;
        while (imageA.color.a > 0)
        {
            float t = (Time.time - startTime) / time;
            if (imageA.sprite != null)
            {
                imageA.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, t));
            }
            yield return null;
        }

        imageB.color = new Color(1f, 1f, 1f, 1f);
        imageA.color = new Color(1f, 1f, 1f, 0f);
    }

    IEnumerator fadeOut()
    {
        float multy = 1920f / Screen.width;
        float screenX = (GetComponent<RectTransform>().anchoredPosition.x / multy);

        float x = screenX >= Screen.width / 2f ? (Screen.width * multy) + Screen.width / 2f : 0f - Screen.width / 2f;

        Vector2 exitPosition = new Vector2(x, GetComponent<RectTransform>().anchoredPosition.y);

        float startTime = Time.time;
        // Fades imageB and the root Image while sliding toward the exit, and destroys the whole
        // object once imageB is transparent, about one second later.
        while (imageB.color.a > 0)
        {
            float t = (Time.time - startTime) / 1f;
            imageB.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, t));
            if (GetComponent<Image>().sprite != null)
            {
                GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, t));
            }
            GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(GetComponent<RectTransform>().anchoredPosition, exitPosition, movingSpeed * Time.deltaTime);
            yield return null;
        }
        Destroy(gameObject);
    }

    IEnumerator setBaseCoroutine(float time = 1f)
    {
        float startTime = Time.time;
        while (imageB.color.a < 1)
        {
            float t = (Time.time - startTime) / time;
            GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
    }
}
