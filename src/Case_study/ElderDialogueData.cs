/*
 * A ScriptableObject asset holding the Elder's phrase lists, one array for each situation.
 * ElderBehaviour picks a random entry from the array that matches its PhraseType.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ElderDialogueData", menuName = "ElderDialogue")]
public class ElderDialogueData : ScriptableObject
{
    [Header("Обычные фразы")]
    public string[] commonPhrases;
    [Header("Фразы смены поколений")]
    public string[] generationChangePhrases;
    [Header("Фразы выполнения наследий")]
    public string[] taskConfirmPhrases;
    [Header("Фразы поддержания традиций")]
    public string[] traditionContinuesPhrases;
    [Header("Фразы провала поддержания традиций")]
    public string[] traditionContinuesFailedPhrases;
}
