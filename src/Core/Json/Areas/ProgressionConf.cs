using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using Core.Json.Areas;

namespace Core.Json.Areas {
    /// <summary>
    /// Progression configuration class for the chapters and map nodes
    /// </summary>
    public class ProgressionConf {
        private ProgressionDataJson data;

        public ProgressionConf( ProgressionDataJson data ) {
            this.data = data;
        }

        public ProgressionDataJson ProgressionData { get { return data; } }

        /// <summary>
        /// Returns all the chapters that have no previous chapter
        /// </summary>
        /// <returns>The chapters to start the progression game</returns>
        public string[] GetFirstChapter() {
            var result = new List<string>();

            for( int i = 0; i < data.chapterSettings.Length; i++ ) {
                // Only an exact empty string marks a starting chapter; a null
                // previousChapterCompleted does not count as a start.
                if( data.chapterSettings[ i ].previousChapterCompleted == string.Empty )
                    result.Add( data.chapterSettings[ i ].name );
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns all the chapters
        /// </summary>
        /// <returns>The names of all the chapters found in chapter settings</returns>
        public string[] GetChapters() {
            var result = new List<string>();

            for( int i = 0; i < data.chapterSettings.Length; i++ ) {
                result.Add( data.chapterSettings[ i ].name );
            }

            return result.ToArray();
        }


        /// <summary>
        /// Returns the chapter with all its settings
        /// </summary>
        /// <returns>All the chapter settings in one object.</returns>
        /// <param name="chapter">Chapter the get the information from.</param>
        public ChapterSettings GetChapterInfo( string chapter ) {
            // Chapter names match exactly, with case; returns null when none matches.
            for( int i = 0; i < data.chapterSettings.Length; i++ )
                if( data.chapterSettings[ i ].name == chapter )
                    return data.chapterSettings[ i ];

            return null;
        }

        /// <summary>
        /// Gets the node position.
        /// </summary>
        /// <returns>The node position and the distance and rotation out</returns>
        /// <param name="progression">Progression, Character that own this node</param>
        /// <param name="index">Index of node inside the node list</param>
        /// <param name="distance">Distance to zero takes for player</param>
        /// <param name="rotation">Rotation of the board game</param>
        public Vector3 GetNodePosition( string progression, int index, out float distance, out Quaternion rotation ) {
            distance = 0;
            rotation = Quaternion.identity;

            for( int i = 0; i < data.mapNodesSettings.Count; i++ ) {
                if( data.mapNodesSettings[ i ].name == progression ) {

                    int indexApproach = 0;
                    // An index past the last node is clamped to the last node, so positions beyond
                    // the map reuse its end. A negative index is not clamped and throws.
                    if( index >= data.mapNodesSettings[ i ].nodesPosition.Count )
                        indexApproach = data.mapNodesSettings[ i ].nodesPosition.Count - 1;
                    else
                        indexApproach = index;

                    MapNodePosition nodePosition = data.mapNodesSettings[ i ].nodesPosition[ indexApproach ];
                    distance = nodePosition.distance;
                    // Rotation is built from Euler angles in degrees, as Quaternion.Euler expects.
                    rotation = Quaternion.Euler( new Vector3( nodePosition.xRot, nodePosition.yRot, nodePosition.zRot ) );

                    return new Vector3( nodePosition.xPos, nodePosition.yPos, nodePosition.zPos );
                }
            }

            // An unknown progression yields the origin with zero distance and identity rotation.
            return Vector3.zero;
        }

        public float GetNodeDistance( string progression, int index ) {
            for( int i = 0; i < data.mapNodesSettings.Count; i++ )
                if( data.mapNodesSettings[ i ].name == progression ) {
                    // Unlike GetNodePosition, both ends are clamped here; an empty node list still
                    // fails because the upper bound becomes -1.
                    index = Mathf.Clamp( index, 0, data.mapNodesSettings[ i ].nodesPosition.Count - 1 );
                    return data.mapNodesSettings[ i ].nodesPosition[ index ].distance;
                }

            return 0;
    }

    public List<MapNodesSetting> DeserializeNodesFromJson( string data ) {
            object json = JsonReader.Deserialize( data );
            List<MapNodesSetting> result = new List<MapNodesSetting>();

            // The JSON root must be an array of objects; the as-cast gives null for any other
            // shape and the foreach then throws.
            foreach( Dictionary<string, object> current in json as Dictionary<string, object>[] ) {
                MapNodesSetting mapNodeSetting = new MapNodesSetting();
                mapNodeSetting.name = ( string ) current[ "name" ];
                // Numbers are read through ToString and float.Parse, which uses the current
                // culture, so decimal separators depend on the device locale.
                mapNodeSetting.baseDistance = float.Parse( current[ "baseDistance" ].ToString() );
                mapNodeSetting.cameraStart = float.Parse( current[ "cameraStart" ].ToString() );
                mapNodeSetting.cameraEnd = float.Parse( current[ "cameraEnd" ].ToString() );
                mapNodeSetting.nodesPosition = new List<MapNodePosition>();
                // A nodesPosition that is not an array of objects (for example an empty array)
                // leaves the setting with an empty node list.
                if( current[ "nodesPosition" ].GetType() == typeof( Dictionary<string, object>[] ) ) {
                    foreach( Dictionary<string, object> currentchild in current[ "nodesPosition" ] as Dictionary<string, object>[] ) {
                        var nodePosition = new MapNodePosition();
                        nodePosition.distance = float.Parse( currentchild[ "distance" ].ToString() );
                        nodePosition.xPos = float.Parse( currentchild[ "xPos" ].ToString() );
                        nodePosition.yPos = float.Parse( currentchild[ "yPos" ].ToString() );
                        nodePosition.zPos = float.Parse( currentchild[ "zPos" ].ToString() );
                        nodePosition.xRot = float.Parse( currentchild[ "xRot" ].ToString() );
                        nodePosition.yRot = float.Parse( currentchild[ "yRot" ].ToString() );
                        nodePosition.zRot = float.Parse( currentchild[ "zRot" ].ToString() );
                        nodePosition.xNodePos = float.Parse( currentchild[ "xNodePos" ].ToString() );
                        nodePosition.yNodePos = float.Parse( currentchild[ "yNodePos" ].ToString() );
                        nodePosition.zNodePos = float.Parse( currentchild[ "zNodePos" ].ToString() );

                        mapNodeSetting.nodesPosition.Add( nodePosition );
                    }
                }
                result.Add( mapNodeSetting );
            }
            return result;
        }

        /// <summary>
        /// Gets the node count for an especific progression.
        /// </summary>
        /// <returns>The node count.</returns>
        /// <param name="progression">Progression to get the count from.</param>
        public int GetNodeCount( string progression ) {
            for( int i = 0; i < data.mapNodesSettings.Count; i++ ) {
                if( data.mapNodesSettings[ i ].name == progression )
                    return data.mapNodesSettings[ i ].nodesPosition.Count;
            }

            return 0;
        }

        /// <summary>
        /// Gets the node number to start the progression.
        /// </summary>
        /// <returns>The node number to start.</returns>
        /// <param name="chapter">Chapter to know where to start.</param>
        public int GetNodeNumberToStart( string chapter ) {
            // Iterate previous charapters
            int nChapters = 0;
            int nodeToStart = 0;

            // Node counts of all earlier chapters are summed by walking the
            // previousChapterCompleted chain. The limit of 50 steps stops a cyclic chain from
            // looping forever. Example: with chapters A (10 nodes) and then B (8 nodes), C starts
            // at node 18.
            for( string before = GetPreviousChapter( chapter ); before != string.Empty && nChapters < 50; before = GetPreviousChapter( before ), nChapters++ )
                nodeToStart += GetNodeCount( before );

            return nodeToStart;
        }

        public string GetChapterFromNode( int levelIndex ) {
            string [] chapters = GetChapters();
            int total_nodeCount = 0;
            // levelIndex is 0-based while node counts are compared 1-based. Example: with chapters
            // of 10 and 8 nodes, index 9 is in the first chapter and index 10 in the second.
            int node = levelIndex + 1;

            // This walks the chapters in configuration order, not the previousChapterCompleted
            // chain, so both must list chapters in the same order.
            for( int i = 0, l = chapters.Length; i < l; i++ ) {
                total_nodeCount += GetNodeCount( chapters[ i ] );
                if( node <= total_nodeCount )
                    return chapters[ i ];
            }

            // An index past all nodes gives string.Empty.
            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the previous chapter.
        /// </summary>
        /// <returns>The name of the previous chapter or string.Empty if it's the begining</returns>
        /// <param name="chapter">Chapter to get previous from.</param>
        public string GetPreviousChapter( string chapter ) {
            for( int i = data.chapterSettings.Length, c = 0; c < i; c++ )
                if( data.chapterSettings[ c ].name == chapter )
                    return data.chapterSettings[ c ].previousChapterCompleted;

            // An unknown chapter also gives string.Empty, which ends the chain walk in
            // GetNodeNumberToStart.
            return string.Empty;
        }

        /// <summary>
        /// Gets the color background.
        /// </summary>
        /// <returns>The color background.</returns>
        /// <param name="name">Name of the color.</param>
        public Color GetColorBackground( string name ) {
            for( int i = 0; i < data.backgroundColors.Count; i++ ) {
                if( name == data.backgroundColors[ i ].name ) {
                    var bg = data.backgroundColors[ i ];
                    return new Color( bg.r, bg.g, bg.b, bg.a );
                }
            }

            // An unknown color name falls back to white.
            return Color.white;
        }
    }
}
