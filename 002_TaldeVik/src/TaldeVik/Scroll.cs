/*
 * Moves a RectTransform at a constant velocity every frame. The direction and speed are chosen in
 * the Inspector and fixed into a velocity vector in Awake.
 */
namespace TaldeVik
{
    using UnityEngine;
    using UnityEngine.UI;

    public class Scroll : MonoBehaviour
    {   
        [Tooltip("The parent object that will scroll")]
        [SerializeField] private RectTransform _scollingObject;
        
        [SerializeField] private Direction _direction;
        private Vector2 _directionModifier;
        [SerializeField] private float _speed = 1f;

        private void Awake()
        {
            // _speed is read only here, so later changes to it have no effect.
            switch(_direction)
            {
                case Direction.Down:
                    _directionModifier = new Vector2(0, -1 * _speed);
                    break;
                case Direction.Up:
                    _directionModifier = new Vector2(0, _speed);
                    break;
                case Direction.Left:
                    _directionModifier = new Vector2(-1 * _speed, 0);
                    break;
                case Direction.Right:
                    _directionModifier = new Vector2(_speed, 0);
                    break;
            }
        }

        private void Update()
        {
            // Velocity is in units per second, so at speed 20 moving Down, half a second lowers y
            // by 10. z is kept unchanged.
            _scollingObject.anchoredPosition3D = new Vector3(
                _scollingObject.anchoredPosition3D.x + Time.deltaTime * _directionModifier.x,
                _scollingObject.anchoredPosition3D.y + Time.deltaTime * _directionModifier.y,
                _scollingObject.anchoredPosition3D.z
            );
        }

        private enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }
    }
}
