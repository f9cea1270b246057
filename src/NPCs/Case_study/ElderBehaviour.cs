/*
 * Shows the Elder at a random spot on screen and types out a phrase one character at a time. A
 * common phrase fires on a random timer, and the other phrase types come through public calls to
 * ElderIsGoing. Only one typing coroutine runs at a time, and each run fades the Elder in, shows
 * the phrase window, types, waits, then hides both again.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

public class ElderBehaviour : MonoBehaviour
{
    private GameObject phraseWindow;

    [SerializeField] private float textSpeed = 0.03f;

    [SerializeField] private float textVisibilityTime = 2f;

    [SerializeField] private TextMeshProUGUI phraseField;

    [SerializeField] private float positionOffset = 200f;

    public ElderDialogueData phrases;

    private Coroutine typingCoroutine;

    private Animator animator;
    private SpriteRenderer sr;

    [SerializeField] float minCooldown = 30f;
    [SerializeField] float maxCooldown = 60f;

    float commonPhraseCooldown;
    float timer;

    public enum PhraseType
    {
        common,
        generationChange,
        taskConfirm,
        traditionContinuesPhrases,
        traditionContinuesFailedPhrases
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();

        // The phrase window is the text field's parent, and it starts hidden.
        phraseWindow = phraseField.transform.parent.gameObject;
        phraseWindow.SetActive(false);

        // The float version of Random.Range includes both ends, so with the defaults the first
        // delay falls between 30 and 61 seconds. The same delay is reused for later phrases.
        commonPhraseCooldown = Random.Range(minCooldown, maxCooldown + 1);
    }

    private void Update()
    {
        timer += Time.deltaTime;

        // Only common phrases reset this timer. Phrases triggered from outside do not restart the
        // countdown.
        if (timer >= commonPhraseCooldown) 
        {
            ElderIsGoing(PhraseType.common);
            timer = 0;
        }
    }


    /// <summary>
    /// Each case moves the Elder and then shows a random line from the matching array. The int
    /// version of Random.Range excludes the top value, so the index is always valid, but the array
    /// needs at least one entry.
    /// </summary>
    public void ElderIsGoing(PhraseType pt)
    {
        switch (pt)
        {
            case PhraseType.common:

                RandomPos();

                ShowText(phrases.commonPhrases[Random.Range(0, phrases.commonPhrases.Length)]);
                break;
            case PhraseType.generationChange:

                RandomPos();

                ShowText(phrases.generationChangePhrases[Random.Range(0, phrases.generationChangePhrases.Length)]);
                break;
            case PhraseType.taskConfirm:

                RandomPos();
                ShowText(phrases.taskConfirmPhrases[Random.Range(0, phrases.taskConfirmPhrases.Length)]);
                break;
            case PhraseType.traditionContinuesPhrases:

                RandomPos();
                ShowText(phrases.traditionContinuesPhrases[Random.Range(0, phrases.traditionContinuesPhrases.Length)]);
                break;
            case PhraseType.traditionContinuesFailedPhrases:

                RandomPos();
                ShowText(phrases.traditionContinuesFailedPhrases[Random.Range(0, phrases.traditionContinuesFailedPhrases.Length)]);
                break;
            default:
                break;
        }

    }

    public void RandomPos()
    {
        // A screen point is chosen at least positionOffset pixels from every edge and placed 10
        // units in front of the camera. On a 1920-wide screen with the default 200, x falls
        // between 200 and 1720.
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(new Vector3(
            Random.Range(positionOffset, Screen.width - positionOffset),   
            Random.Range(positionOffset, Screen.height - positionOffset), 
            10f));

        transform.position = worldPosition;
    }


    public void ShowText(string text)
    {
        // Stopping the previous coroutine first keeps two phrases from typing into the same field
        // at once.
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }

        typingCoroutine = StartCoroutine(TypeText(text));
    }

    private IEnumerator TypeText(string text, float speedOffset = 0f)
    {
        // Clearing "invisible" lets the Animator show the Elder. The one-second wait comes before
        // the window opens.
        animator.SetBool("invisible", false);
        yield return new WaitForSeconds(1f);

        phraseWindow.SetActive(true);
        phraseField.text = "";

        // Adds one character per step, waiting textSpeed plus speedOffset seconds between
        // characters.
        foreach (char letter in text)
        {
            phraseField.text += letter;
            yield return new WaitForSeconds(textSpeed + speedOffset);
        }

        // The full phrase stays up for textVisibilityTime, and then the window and the Elder are
        // hidden.
        yield return new WaitForSeconds(textVisibilityTime);

        phraseWindow.SetActive(false);
        animator.SetBool("invisible", true);

        yield return null;
    }
}
