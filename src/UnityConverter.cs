using UnityEngine;

public class UnityConverter
{

    //Converte do sistema do unity (Posição na Hierarquia) para o sistema da matriz
    public static Vector2 fromWorldToMatrix(float x, float y)
    {
        return new Vector2(x + -Constants.MIN_POS_X, Constants.MIN_POS_Y - y);
    }

    //Converte do sistema da matriz para  do unity (Posição na Hierarquia) 
    public static Vector2 fromMatrixToWorld(float x, float y)
    {
        return new Vector2(x + Constants.MIN_POS_X, Constants.MIN_POS_Y - y);
    }

    /// <summary>
    /// Método que retorna um Vector2 que é a soma (de acordo com o sistema do unity), que deve ser feita a uma posição de acordo com uma
    /// determinada direção. Por exemplo: direção pra cima, deve-se somar 1, para duas posições na mesma coluna,acima.
    /// </summary>
    public static Vector2 getDirectionSum(int direction)
    {

        if (direction == Constants.DIRECTION_UP)
        {
            return new Vector2(0, 1);
        }
        else if (direction == Constants.DIRECTION_RIGHT)
        {
            return new Vector2(1, 0);
        }
        else if (direction == Constants.DIRECTION_DOWN)
        {
            return new Vector2(0, -1);
        }
        else
        { //esquerda
            return new Vector2(-1, 0);
        }
    }
}
