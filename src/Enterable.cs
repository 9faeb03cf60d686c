/*
 * Contract for places that can list their entrance points, either all of them or only the
 * available ones.
 */
using System.Collections.Generic;

public interface Enterable {
	List<EntrancePoint> getEntrancePoints();
	List<EntrancePoint> getAvailableEntrancePoints();
}
