/// <summary>
/// Something with a point where a staff member stands while serving it (HostTable).
/// </summary>
public interface Stayable {
	StayPoint getStayPoint();
}
