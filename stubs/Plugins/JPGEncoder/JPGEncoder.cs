// Replaces the JPGEncoder community script (not available here). The game only declares a field of
// this type (PhotoTakingAndUploadSystem._jpgEncoder) and never creates or calls it.
public class JPGEncoder
{
}
