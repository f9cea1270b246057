/*
 * Main menu behaviour. Once the Start object is deactivated, the title and buttons slide toward
 * their target positions. The buttons also load the next scene or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Main_menu : MonoBehaviour
{
    public RectTransform[] buttons;
    public RectTransform NameGame;
    public Vector2[] targetPositions;
    public GameObject Start;

    [SerializeField] private int speed;

    void Update()
    {
        if (!Start.activeInHierarchy)
        {
            // The title uses the entry after the last button's, so targetPositions needs one more
            // entry than buttons.
            NameGame.anchoredPosition = Vector2.Lerp(NameGame.anchoredPosition, targetPositions[buttons.Length], Time.deltaTime * speed);
            for (int i = 0; i < buttons.Length; i++)
            {
                // Each later button gets a smaller rate. With a speed of 10, button 0 eases at 10
                // times the frame time and button 3 at 7, so the buttons arrive in a stagger.
                buttons[i].anchoredPosition = Vector2.Lerp(buttons[i].anchoredPosition, targetPositions[i], Time.deltaTime * (speed - i));
            }
        }
    }

    public void PlayGame()
    {
        // Loads the scene whose build index is one higher than the current one.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex +1);
    }

    public void ExitGame()
    {
        Debug.Log("Игра закрыта");
        Application.Quit();
    }
}
