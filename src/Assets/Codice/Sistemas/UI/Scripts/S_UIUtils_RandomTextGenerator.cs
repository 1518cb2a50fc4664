/*
 * Fills a TextMeshPro label with random digits and symbols laid out in columns and rows,
 * optionally redrawing it on a timer. Start finds the label and launches a coroutine that calls
 * GenerateRandomText every updateInterval seconds while isGenerating is true. Disabling the object
 * stops the coroutine but keeps the flag, so re-enabling resumes it, whereas StopGeneratingText
 * clears the flag. The setters clamp their input and redraw at once, except the interval and pool
 * toggles, which apply on the next draw. In the editor, ticking generateOnce draws one preview and
 * unticks itself.
 */
using UnityEngine;
using TMPro;
using System.Text;
using System.Collections;

public class S_UIUtils_RandomTextGenerator : MonoBehaviour
{
    [Header("Text Settings")]
    [SerializeField] private TextMeshProUGUI textComponent;
    
    [SerializeField] private int numberOfColumns = 3;
    [SerializeField] private int numberOfRows = 1;
    [SerializeField] private int charsPerColumn = 8;
    [SerializeField] private float updateInterval = 0.2f;
    
    [Header("Spacing")]
    [SerializeField] private int spaceBetweenColumns = 1;
    /// <summary>
    /// Appended spaceBetweenColumns times between columns; only SetCustomSpaceChar trims it to one
    /// character.
    /// </summary>
    [SerializeField] private string customSpaceChar = " ";
    [SerializeField] private bool useLineBreakBetweenRows = true;
    
    [Header("Character Pool")]
    [SerializeField] private bool includeNumbers = true;
    [SerializeField] private bool includeSymbols = true;
    [SerializeField] private string customSymbols = "!@#$%^&*()-_=+[]{}|;:,.<>?/";
    /// <summary>
    /// Digits are also the fallback pool when numbers and symbols together yield no characters.
    /// </summary>
    private string numberChars = "0123456789";
    
    [Header("Editor Testing")]
    [SerializeField] private bool enableEditorPreview = false;
    [SerializeField] private bool generateOnce = false;
    
    // Internal variables
    private StringBuilder textBuilder;
    /// <summary>
    /// Marks that generation was requested; it stays true while the object is disabled so OnEnable
    /// can restart the coroutine.
    /// </summary>
    private bool isGenerating = false;
    private Coroutine generatingCoroutine;
    
    // Called when values are changed in the inspector
    private void OnValidate()
    {
        // Ensure values are at least 1
        numberOfColumns = Mathf.Max(1, numberOfColumns);
        numberOfRows = Mathf.Max(1, numberOfRows);
        charsPerColumn = Mathf.Max(1, charsPerColumn);
        // Spacing may be zero, which joins columns with no separator.
        spaceBetweenColumns = Mathf.Max(0, spaceBetweenColumns);
        
        // Editor testing functionality
        if (generateOnce)
        {
            // Works outside play mode, since GenerateRandomText needs no coroutine; resetting the
            // flag makes it act as a one-shot button.
            GenerateRandomText();
            generateOnce = false;
        }
    }
    
    private void Start()
    {
        // Make sure we have a text component
        if (textComponent == null)
        {
            textComponent = GetComponent<TextMeshProUGUI>();
            
            if (textComponent == null)
            {
                Debug.LogError("No TextMeshProUGUI component found! Please assign one in the inspector.");
                return;
            }
        }
        
        // Initialize string builder
        if (textBuilder == null)
        {
            textBuilder = new StringBuilder();
        }
        
        // Start generating random text
        StartGeneratingText();
    }
    
    private void OnEnable()
    {
        // Restart generation if we were generating before being disabled
        if (isGenerating && generatingCoroutine == null && Application.isPlaying)
        {
            generatingCoroutine = StartCoroutine(GenerateRandomTextRoutine());
        }
    }
    
    private void OnDisable()
    {
        // Stop coroutine when disabled
        if (generatingCoroutine != null)
        {
            StopCoroutine(generatingCoroutine);
            generatingCoroutine = null;
        }
    }
    
    public void StartGeneratingText()
    {
        // The isGenerating guard keeps a second coroutine from running alongside the first.
        if (!isGenerating && Application.isPlaying)
        {
            isGenerating = true;
            generatingCoroutine = StartCoroutine(GenerateRandomTextRoutine());
        }
    }
    
    public void StopGeneratingText()
    {
        if (isGenerating)
        {
            isGenerating = false;
            if (generatingCoroutine != null)
            {
                StopCoroutine(generatingCoroutine);
                generatingCoroutine = null;
            }
        }
    }
    
    private IEnumerator GenerateRandomTextRoutine()
    {
        while (isGenerating)
        {
            GenerateRandomText();
            // A new wait is built on every pass, so a changed updateInterval takes effect from the
            // next wait.
            yield return new WaitForSeconds(updateInterval);
        }
    }
    
    public void GenerateRandomText()
    {
        // Make sure we have a text component
        if (textComponent == null)
        {
            textComponent = GetComponent<TextMeshProUGUI>();
            
            if (textComponent == null)
            {
                Debug.LogError("No TextMeshProUGUI component found! Please assign one in the inspector.");
                return;
            }
        }
        
        // Initialize string builder if needed
        if (textBuilder == null)
        {
            textBuilder = new StringBuilder();
        }
        else
        {
            textBuilder.Clear();
        }
        
        // Build the random text according to settings
        for (int row = 0; row < numberOfRows; row++)
        {
            for (int col = 0; col < numberOfColumns; col++)
            {
                // Add random characters for this column
                for (int charIndex = 0; charIndex < charsPerColumn; charIndex++)
                {
                    textBuilder.Append(GetRandomChar());
                }
                
                // Add spaces between columns (except after the last column)
                if (col < numberOfColumns - 1)
                {
                    for (int space = 0; space < spaceBetweenColumns; space++)
                    {
                        textBuilder.Append(customSpaceChar);
                    }
                }
            }
            
            // Add line break after each row except the last one
            if (row < numberOfRows - 1 && useLineBreakBetweenRows)
            {
                textBuilder.Append("\n");
            }
        }
        
        // Update the text component
        textComponent.text = textBuilder.ToString();
    }
    
    private char GetRandomChar()
    {
        // The pool is rebuilt for every character, so toggle changes apply at once; a character
        // listed in both sets is drawn more often.
        string charPool = "";
        
        // Build character pool based on settings
        if (includeNumbers)
        {
            charPool += numberChars;
        }
        
        if (includeSymbols)
        {
            charPool += customSymbols;
        }
        
        // Default to just numbers if nothing is enabled
        if (charPool.Length == 0)
        {
            charPool = numberChars;
        }
        
        // Get random character from pool
        int randomIndex = UnityEngine.Random.Range(0, charPool.Length);
        return charPool[randomIndex];
    }
    
    // Utility methods that can be called to modify settings at runtime
    public void SetNumberOfColumns(int columns)
    {
        numberOfColumns = Mathf.Max(1, columns);
        GenerateRandomText();
    }
    
    public void SetNumberOfRows(int rows)
    {
        numberOfRows = Mathf.Max(1, rows);
        GenerateRandomText();
    }
    
    public void SetCharsPerColumn(int chars)
    {
        charsPerColumn = Mathf.Max(1, chars);
        GenerateRandomText();
    }
    
    public void SetSpaceBetweenColumns(int spaces)
    {
        spaceBetweenColumns = Mathf.Max(0, spaces);
        GenerateRandomText();
    }
    
    public void SetCustomSpaceChar(string spaceChar)
    {
        // Use first character only
        if (!string.IsNullOrEmpty(spaceChar))
        {
            // A null or empty argument keeps the previous separator but still redraws.
            customSpaceChar = spaceChar[0].ToString();
        }
        GenerateRandomText();
    }
    
    public void SetUseLineBreakBetweenRows(bool useLineBreak)
    {
        useLineBreakBetweenRows = useLineBreak;
        GenerateRandomText();
    }
    
    public void SetUpdateInterval(float interval)
    {
        // No redraw here; the new interval applies once the current wait ends.
        updateInterval = Mathf.Max(0.01f, interval);
    }
    
    public void ToggleNumbers(bool include)
    {
        // Neither toggle redraws; the change shows on the next draw.
        includeNumbers = include;
    }
    
    public void ToggleSymbols(bool include)
    {
        includeSymbols = include;
    }
}
