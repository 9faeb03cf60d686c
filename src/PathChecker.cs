using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is used to check whether or not a list of Enterable objects have at least one feasible
/// entrance point.  When it's done, it will tell everyone who is listening whether or not at least one
/// path is clear for each enterable object to its nearest access point.
/// </summary>
public class PathChecker : MonoBehaviour {

    /// <summary>
    /// Receives true once every queued entrance point has been resolved; receives false only when
    /// the list passed in is empty.
    /// </summary>
    public delegate void BoolDelegate( bool anyPathIsChecked );
    public event BoolDelegate onPathsChecked;

    public float xExtent; // Map size in each dimension.
    public float zExtent;

    public CheckPathHelper p_checkPathHelp; // Prefab for a CheckPathHelper.

    private CheckPathHelper _checkPathHelper; // Instance of our path helper.
    private int _numEntrancePointChecked;
    private List<EntrancePoint> _toBePathCheckedEntrancePoints = new List<EntrancePoint>();
    private List<Vector3> _toBePathCheckedPosition = new List<Vector3>();

    /// <summary>
    /// Store map dimension data for later use.  Has to be called before any checking is done.
    /// </summary>
    public void init( float mapWidth, float mapHeight ) {
        xExtent = mapWidth;
        zExtent = mapHeight;
    }

    /// <summary>
    /// Check a list of Placeables to see if they have valid paths for placement.
    /// </summary>
    /// <param name="toBeTested">Enterables to be checked for path validity.</param>
    public void checkIsPathClearTo( List<Enterable> toBeTested ) {

        // Fresh state for each call, so counts and points from an earlier check never mix into
        // this one.
        _numEntrancePointChecked = 0;
        _toBePathCheckedPosition = new List<Vector3>();
        _toBePathCheckedEntrancePoints = new List<EntrancePoint>();


        // An empty input is reported immediately as false and no helper is created.
        if ( toBeTested.Count > 0 ) {

            // Create an instance of our helper and set it to the current starting position of the builder.
            _checkPathHelper = Instantiate( p_checkPathHelp ) as CheckPathHelper;
            _checkPathHelper.transform.position = transform.position;

            // Hook up to the events from the checker handler.
            _checkPathHelper.OnPathRequestComplete += onPathCheckComplete;
            _checkPathHelper.OnTargetCellBlocked += onTargetCellBlocked;

            List<GameObject> targets = new List<GameObject>();
            foreach ( Enterable placeable in toBeTested ) {

                List<EntrancePoint> entracePoints = placeable.getEntrancePoints();
                foreach ( EntrancePoint point in entracePoints ) {
					
					// A point up to 0.01 outside the map still counts as inside. With xExtent 20,
					// x = 20.005 is checked, while x = 20.02 or x = -0.02 is marked blocked.
					float ex = 0.01f;
					if (point.transform.position.x < -ex ||
					    point.transform.position.x > xExtent + ex ||
					    point.transform.position.z < -ex ||
					    point.transform.position.z > zExtent + ex) {
						
						// if the entrance is outside boundaries, it's blocked by default
						point.checkedBlocking = true;
						point.isBlocked = true;
						
					} else if ( !point.checkedBlocking ) {

                        _toBePathCheckedEntrancePoints.Add( point );

                        // Positions are rounded to whole units so that entrances sharing a cell
                        // send only one request. For example, (3.4, 0, 5.6) becomes (3, 0, 6).
                        Vector3 modPosition = new Vector3( Mathf.Round( point.transform.position.x ),
                                                           Mathf.Round( point.transform.position.y ),
                                                           Mathf.Round( point.transform.position.z ) );

                        // Every unresolved point stays in the entrance list, but only points in a new
                        // rounded cell, or not near an existing target, become request targets.
                        if ( !_toBePathCheckedPosition.Contains( modPosition ) ||
                             !isNearAnyTarget( targets, point.transform.position ) ) {
                            _toBePathCheckedPosition.Add( modPosition );
                            targets.Add( point.gameObject );
                        }
                    }
                }
            }

            if ( targets.Count > 0 ) {
                // The helper takes an array, so the list is copied element by element.
                GameObject[] hitTargets = new GameObject[targets.Count];
                for ( int i = 0; i < targets.Count; ++i ) {
                    hitTargets[i] = targets[i];
                }

                // Start the checking process if there are vali targets.
                _checkPathHelper.checkIsPathClearTo( hitTargets );
            }
            else {
                removeAllCheckPathHelpers();
                if ( onPathsChecked != null ) {
                    onPathsChecked( true );
                }
            }

        }
        else {
            if ( onPathsChecked != null ) {
                onPathsChecked( false );
            }

        }

    }

    /// <summary>
    /// Called when a single request is finished.  Notify our delegates that we're done and remove the helper from the scene.
    /// </summary>
    /// <param name="request">Request that just finished.</param>
    /// <param name="succeed">True if request succeeded.</param>
    private void onPathCheckComplete( SimpleAI.Navigation.IPathRequestQuery request, bool succeed ) {

        // note:  below, we assume that the position of the entrance point where this path request indicates is
		// "path is now not blocked" has been set to valid position across 4 cells away. So, it might not be the
		// same, smae position of the EntrancePoint. We need to fuzz the comparison compensate for this.
        setEntrancePointAvailable( request.GetGoalPos(), succeed );
		
    }

    private void onTargetCellBlocked( Vector3 targetPos ) {
        setEntrancePointAvailable( targetPos, false );
    }

    /// <summary>
    /// Called when a call to a cell has indicated whether or not the cell is blocked.
    /// Stores the value and tells everyone we're done in this dude if all the cells are checked.
    /// </summary>
    /// <param name="pos">Position of the cell that responded to the call.</param>
    /// <param name="b">True if the cell is reachable.</param>
    private void setEntrancePointAvailable( Vector3 pos, bool b ) {
        foreach ( EntrancePoint ep in _toBePathCheckedEntrancePoints ) {

            // Each axis may differ by up to 0.09, so a goal at x = 2.05 matches an entrance at x =
            // 2.0.
            bool is_x_close = MathUtils.Equals( ep.transform.position.x, pos.x, 0.09f );
            bool is_y_close = MathUtils.Equals( ep.transform.position.y, pos.y, 0.09f );
            bool is_z_close = MathUtils.Equals( ep.transform.position.z, pos.z, 0.09f );
            // The checkedBlocking guard counts each point only once, even when several responses
            // match it.
            if ( is_x_close && is_y_close && is_z_close && !ep.checkedBlocking ) {

				// This will get called multiple times per checker
                ep.checkedBlocking = true;
                ep.isBlocked = !b;

                ++_numEntrancePointChecked;
            }
        }

        // Completion needs every queued point to be resolved, not just every request. The helper
        // is removed before listeners run.
        if ( _numEntrancePointChecked == _toBePathCheckedEntrancePoints.Count ) {
            removeAllCheckPathHelpers();
            if ( onPathsChecked != null ) {
                onPathsChecked( true );
            }
        }
    }

    private static bool isNearAnyTarget( List<GameObject> targets, Vector3 pos ) {
        foreach ( GameObject t in targets ) {
            Vector3 tp = t.transform.position;
            if ( MathUtils.Equals( tp.x, pos.x, 0.09f ) &&
                 MathUtils.Equals( tp.y, pos.y, 0.09f ) &&
                 MathUtils.Equals( tp.z, pos.z, 0.09f ) ) {
                return true;
            }
        }
        return false;
    }

    private void removeAllCheckPathHelpers() {

        // Remove all the event listeners.
        _checkPathHelper.OnPathRequestComplete -= onPathCheckComplete;

        // Destroy the helpers when done.
        _checkPathHelper.destroy();

    }

}
