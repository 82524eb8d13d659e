namespace AutomationWorkshopCompression
{
}
