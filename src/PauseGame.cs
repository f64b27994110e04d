using UnityEngine;

public class PauseGame : MonoBehaviour
{
    [SerializeField]
    public GameObject PauseMenuCanvasPrefab;
    public bool gamePaused = false;
    public GameObject PauseMenuObject;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (PauseMenuObject)
            {
                ResumeGame();
            }
            else
            {
                PauseMenuObject = Instantiate(PauseMenuCanvasPrefab);
                Time.timeScale = 0f;
            }
        }

    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
        Destroy(PauseMenuObject.gameObject);
    }
}
