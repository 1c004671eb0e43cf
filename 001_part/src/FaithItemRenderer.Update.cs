public partial class FaithItemRenderer
{
    private void Update()
    {
        if (!needUpdate)
        {
            return;
        }
        // Each frame shows the time left until EndTime; once it passes, updates stop and the
        // result shows once.
        if (data.Origin.EndTime > GameSystem.Service.CurrentTime)
        {
            label.text = UIUtils.FormatRemainTime(data.Origin.EndTime, true);
        }
        else
        {
            needUpdate = false;
            ShowResult();
        }
    }
}
