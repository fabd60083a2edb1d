/// <summary>
/// Holds an inspector-editable guide type and turns it into a blend value. GetAnimBlend maps each
/// listed type to a fixed number from 0 (Default) up to 0.9 (F) in steps of 0.1; for example,
/// L_MOUSE gives 0.3.
/// </summary>
[System.Serializable]
public class GuideUIAnimationType
{
    public EGUIDETYPE GuideType;

    /// <summary>
    /// Kept between calls, so a type not listed in the switch returns whatever value the previous
    /// call stored, or 0 before any call.
    /// </summary>
    private float animBlend = 0;


    public float GetAnimBlend()
    {
        switch (GuideType)
        {
            case EGUIDETYPE.Default:
                animBlend = 0;
                break;
            case EGUIDETYPE.AD:
                animBlend = 0.1f;
                break;
            case EGUIDETYPE.E:
                animBlend = 0.2f;
                break;
            case EGUIDETYPE.L_MOUSE:
                animBlend = 0.3f;
                break;
            case EGUIDETYPE.R_MOUSE:
                animBlend = 0.4f;
                break;
            case EGUIDETYPE.Q:
                animBlend = 0.5f;
                break;
            case EGUIDETYPE.S:
                animBlend = 0.6f;
                break;
            case EGUIDETYPE.L_SPACE:
                animBlend = 0.7f;
                break;
            case EGUIDETYPE.S_SPACE:
                animBlend = 0.8f;
                break;
            case EGUIDETYPE.F:
                animBlend = 0.9f;
                break;
        }

        return animBlend;
    }
}
