/*
 * Reads the map's latitude and longitude bounds and scale values from files under
 * Application.persistentDataPath and resizes the "Map" object to match. It then turns GPS
 * positions into normalized map coordinates. setup must run first, because every other method
 * reads the fields it fills. latLonToNormPixel finds a pixel in transformImage whose green and red
 * channels hold the normalized x and y. normPixelToCoordinateSystemPixel then scales that pair to
 * an image size and moves the origin. computeDistance supplies every metre value these steps use.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

public class GPSMap : MonoBehaviour
{
    private Texture2D transformImage;
    public Texture2D mapImage;
    private Vector2 meterPerPixel;
    private Vector2 mapSize;
    private float minLatitude;
    private float maxLatitude;
    private float minLongitude;
    private float maxLongitude;
    private float reductionFactor;

    public float meterPerPixelDisplay;

    public void setup()
    {
        string content = string.Empty;

        // Only the odd indices 1, 3, 5, 7, 9 and 11 are parsed, so the file must hold at least
        // twelve lines. Even lines are skipped. InvariantCulture makes '.' the decimal separator
        // on any device locale.
        string[] txt = File.ReadAllLines(Application.persistentDataPath + "/Track/Map/minMaxCoordinate.txt");
        foreach (string line in txt)
        {
            content += line + '\n';
        }

        string[] contenu = content.Split('\n');
        
        minLatitude = float.Parse(contenu[1], CultureInfo.InvariantCulture);
        maxLatitude = float.Parse(contenu[3], CultureInfo.InvariantCulture);
        minLongitude = float.Parse(contenu[5], CultureInfo.InvariantCulture);
        maxLongitude = float.Parse(contenu[7], CultureInfo.InvariantCulture);
        reductionFactor = float.Parse(contenu[9], CultureInfo.InvariantCulture);
        meterPerPixelDisplay = float.Parse(contenu[11], CultureInfo.InvariantCulture);

        transformImage = FileUtility.getTexture(Application.persistentDataPath + "/Track/Map/transformImage.png");

        GameObject map = GameObject.Find("Map");

        mapImage = FileUtility.getTexture(Application.persistentDataPath + "/Track/Map/map.jpg");
        
        // Each component is image pixels divided by metres along one edge. The x edge runs along
        // minLatitude and the y edge along minLongitude. For example, 2000 px over 1000 m gives 2.
        Vector2 pixelDimension = new Vector2(mapImage.width / computeDistance(minLatitude, minLongitude, minLatitude, maxLongitude), mapImage.height / computeDistance(minLatitude, minLongitude, maxLatitude, minLongitude));
        float meterPerPixelImage = (pixelDimension.x + pixelDimension.y) / 2;
        // Worked example: 2 on both axes averages to 2. With meterPerPixelDisplay 0.5 the factor
        // is 0.25, so a 2000 px wide image gets an x scale of 500.
        float mapReductionFactor = meterPerPixelDisplay / meterPerPixelImage;
        mapSize = new Vector2(mapImage.width * mapReductionFactor, mapImage.height * mapReductionFactor);

        map.transform.localScale = new Vector3(mapSize.x, 1, mapSize.y);

        // Scale units per metre on each axis, measured over the same two edges used above.
        meterPerPixel.x = map.transform.localScale.x / computeDistance(minLatitude, minLongitude, minLatitude, maxLongitude);
        meterPerPixel.y = map.transform.localScale.z / computeDistance(minLatitude, minLongitude, maxLatitude, minLongitude);
    }

    public Vector2 latLonToNormPixel(float latitude, float longitude)
    {
        // X is the metres east of minLongitude, measured along minLatitude and divided by
        // reductionFactor. The Y expression reduces to the metres north of minLatitude divided by
        // reductionFactor. For example, 300 m with a factor of 2 gives pixel 150. The int casts
        // truncate toward zero.
        int pixelPositionX = (int)(computeDistance(minLatitude, minLongitude, minLatitude, longitude) / reductionFactor);
        int pixelPositionY = (int)(transformImage.height - (transformImage.height - computeDistance(minLatitude, minLongitude, latitude, minLongitude) / reductionFactor));

        // Colour channels lie in 0 to 1, so green gives the normalized x and red the normalized y.
        float normPixelX = transformImage.GetPixel(pixelPositionX, pixelPositionY).g;

        float normPixelY = transformImage.GetPixel(pixelPositionX, pixelPositionY).r;
        
        return new Vector2(normPixelX, normPixelY);
    }

    //? SHIFT => 0: Vector at middle of screen (default). 1: Middle of X-Axis. 2: Bottom left corner
    public Vector2 normPixelToCoordinateSystemPixel(Vector2 normVector, float imageWidth, float imgHeight, int shift)
    {
        float pixelX = normVector.x * imageWidth;
        float pixelY = normVector.y * imgHeight;

        // Worked example: norm (0.25, 0.25) on 800 by 600 with shift 0 gives (-200, 150). A shift
        // value outside 0 to 2 returns the plain scaled values.
        switch (shift)
        {
            case 0:
                pixelX -= imageWidth / 2;
                pixelY = (imgHeight / 2 - pixelY);
                break;
            case 1:
                pixelX = (imageWidth / 2 - pixelX);
                pixelY -= imgHeight / 2;
                break;
            case 2:
                pixelY = (imgHeight - pixelY);
                break;
        }
        
        return (new Vector2(pixelX, pixelY));
    }

    public float getMeterPerPixelDisplay()
    {
        return meterPerPixelDisplay;
    }

    public float getMinLatitude()
    {
        return minLatitude;
    }

    public float getMaxLatitude()
    {
        return maxLatitude;
    }

    public float getMinLongitude()
    {
        return minLongitude;
    }

    public float getMaxLongitude()
    {
        return maxLongitude;
    }

    ///* Return distance in meter
    public float computeDistance(float lat1, float lon1, float lat2, float lon2)
    {
        // Haversine formula: a is the squared half-chord between the points, c is the central
        // angle, and the km result is converted to metres. Identical points give 0.
        float radiusEarth = 6378.137f; //RADIUS OF THE EARTH IN KM
        float dLat = (lat2 - lat1) * Mathf.PI / 180;
        float dLon = (lon2 - lon1) * Mathf.PI / 180;

        float a = Mathf.Sin(dLat / 2) * Mathf.Sin(dLat / 2) + Mathf.Cos(lat1 * Mathf.PI / 180) * Mathf.Cos(lat2 * Mathf.PI / 180) * Mathf.Sin(dLon / 2) * Mathf.Sin(dLon / 2);

        float c = 2 * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1 - a));
        float d = radiusEarth * c;

        return d * 1000f;
    }
}
